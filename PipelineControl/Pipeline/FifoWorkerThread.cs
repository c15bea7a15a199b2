/*
 * Runs queued callbacks one at a time, in the order they were added, on a single background thread
 * started by the constructor. Callers on any thread add work through EnqueueWorkItem, which
 * captures the caller's ExecutionContext so each callback later runs under it. ThreadQueue pairs a
 * locked Queue with a counting semaphore, so the worker blocks in Dequeue until an item arrives.
 * Stop enqueues a callback that sets shouldStop; items queued before it run first, then the worker
 * drains whatever is still queued and exits.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace Obratia.Soa.Application.Pipeline.Pipeline
{
    /// <summary>
    /// Handles a worker thread that executes queued work items
    /// in FIFO order.
    /// </summary>
    public class FifoWorkerThread
    {
        #region Private Data
        private Thread workerThread;
        private ThreadQueue<WorkItem> workItems;
        /// <summary>
        /// Set only by StopThread, which runs on the worker thread as the stop item's callback, so
        /// the loop in WorkerProc ends right after that item.
        /// </summary>
        private volatile bool shouldStop = false;
        #endregion

        #region Construction
        public FifoWorkerThread()
        {
            workItems = new ThreadQueue<WorkItem>();
            workerThread = new Thread(WorkerProc);
            // A background thread does not keep the process alive, so the process can still exit
            // if Stop is never called.
            workerThread.IsBackground = true;
            workerThread.Start();
        }
        #endregion

        #region Public Methods
        public void EnqueueWorkItem(ContextCallback task, object taskData)
        {
            // If context flow is suppressed, Capture returns null and the WorkItem constructor
            // throws ArgumentNullException here, on the caller's thread.
            WorkItem workItem = new WorkItem(ExecutionContext.Capture(), task, taskData);
            
            workItems.Enqueue(workItem);
        }

        public void Stop()
        {
            // Returns without waiting for the worker. Items enqueued after the final drain has
            // emptied the queue are never run, because nothing dequeues once WorkerProc returns.
            workItems.Enqueue(new StopWorkItem(ExecutionContext.Capture(), new ContextCallback(StopThread), null));
        }
        #endregion

        #region Thread methods

        private class WorkItem
        {
            private readonly ContextCallback task;
            private readonly object taskData;
            private readonly ExecutionContext context;

            public WorkItem(ExecutionContext context, ContextCallback task, object taskData)
            {
                if (task == null)
                {
                    throw new ArgumentNullException("task");
                }

                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                this.task = task;
                this.taskData = taskData;
                this.context = context;
            }
     
            public ContextCallback Task
            {
                get
                {
                    return task;
                }
            }
     
            public object TaskData
            {
                get
                {
                    return taskData;
                }
            }
     
            public ExecutionContext Context
            {
                get
                {
                    return context;
                }
            }

            public void Execute()
            {
                ExecutionContext.Run(context, task, taskData);
            }
        }

        private class StopWorkItem : WorkItem
        {
            public StopWorkItem(ExecutionContext context, ContextCallback task, object taskData) 
                : base(context, task, taskData)
            {
            }
        }

        // Thread-safe queue that can be used as a monitor
        // FIFO ordering based on Queue class from the framework
        private class ThreadQueue<T>
        {
            private Queue<T> queue;
            private Semaphore signal;
           
            public ThreadQueue()
            {
                queue = new Queue<T>();
                // The semaphore count tracks the number of queued items, with one Release per
                // Enqueue, so each Dequeue consumes exactly one permit.
                signal = new Semaphore(0, Int32.MaxValue);
            }
           
            public int Count
            {
                get
                {
                    int result;
                    lock (queue)
                    {
                        result = queue.Count;
                    }
                    return result;
                }
            }
           
            public void Enqueue(T item)
            {
                lock (queue)
                {
                    queue.Enqueue(item);
                }

                signal.Release();
            }
           
            public T Dequeue()
            {
                // Blocks until an item has been enqueued; if the queue is somehow empty after the
                // wait, default(T) is returned, which is null for WorkItem.
                signal.WaitOne();
                T item = default(T);
                T result;
                lock (queue)
                {
                    if (queue.Count > 0)
                    {
                        item = queue.Dequeue();
                    }
                    result = item;
                }
                return result;
            }
        }

        private void WorkerProc()
        {
            while (!shouldStop)
            {
                DoWorkItem();
            }

            DoRemainingWorkItems();
        }

        private void StopThread(object data)
        {
            shouldStop = true;
        }

        private void DoRemainingWorkItems()
        {
            // Process all remaining work items

            while (workItems.Count > 0)
            {
                DoWorkItem();
            }
        }
        private void DoWorkItem()
        {
            WorkItem workItem = workItems.Dequeue();
            // Skips the null that Dequeue returns when the queue was empty.
            if (workItem != null)
            {
                try
                {
                    workItem.Execute();
                }
                catch (Exception ex)
                {
                    // The exception is traced and swallowed so one failing callback does not end
                    // the worker thread; the message is written under the error switch, and the
                    // stack trace only under the info switch.
                    Trace.WriteLineIf(PipelineControl.TraceError, "Worker thread : a plugin threw an exception.");
                    Trace.WriteLineIf(PipelineControl.TraceError, ex.Message);
                    Trace.WriteLineIf(PipelineControl.TraceInfo, ex.StackTrace);
                }
            }
        }
        #endregion
    }
}
