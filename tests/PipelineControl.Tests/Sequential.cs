// The engine tests run devices, sockets and engine threads on time; run the tests one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
