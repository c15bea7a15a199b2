/*
 * Runs a dedicated worker thread that hands the most recently requested RTP frame to a
 * caller-supplied callback. RequestCallback stores the frame and callback in a shared slot under a
 * lock and signals an auto-reset event. Run waits on that event, empties the slot under the same
 * lock and invokes the callback outside it. Only one frame is ever pending, so a frame that is
 * replaced before the worker takes it is released without being processed.
 */
using System;
using System.Threading;
using Obratia.Soa.Net;
using Obratia.Soa.Interop;

namespace Obratia.Soa.Application.Pipeline.Pipeline
{
    internal class RtpFrameCallbackThread : IDisposable
    {
        Thread thread;

        DecompressAsynchronouslyData
            decompressAsynchronouslyData = new DecompressAsynchronouslyData();

        AutoResetEvent
            frameEvent = new AutoResetEvent(false);

        public RtpFrameCallbackThread()
        {
            thread = new Thread(Run);
            thread.Start();
        }
        ~RtpFrameCallbackThread()
        {
            Dispose();
        }
        public void Clear()
        {
            lock (decompressAsynchronouslyData)
            {
                if (decompressAsynchronouslyData.rtpFrame != null)
                {
                    decompressAsynchronouslyData.rtpFrame.Release();
                }
                decompressAsynchronouslyData.rtpFrame = null;
            }
        }
        public void RequestCallback(RtpFrame rtpFrame, Action<RtpFrame> callback)
        {
            lock (decompressAsynchronouslyData)
            {
                if (decompressAsynchronouslyData.rtpFrame != null)
                {
                    decompressAsynchronouslyData.rtpFrame.Release();
                }
                // The new frame is acquired before it is stored, so the slot holds its own
                // reference; Clear or a later request releases it, and once Run takes it, this
                // class does not release it again.
                rtpFrame.Acquire();
                decompressAsynchronouslyData.rtpFrame = rtpFrame;
                decompressAsynchronouslyData.callback = callback;
            }
            // The event is set outside the lock; several Sets before one wait wake the worker only
            // once, which suffices because only the latest frame is kept.
            frameEvent.Set();
        }
        private void Run()
        {
            // Prevent the thread from being swapped to another processor
            Thread.BeginThreadAffinity();
            // A mask of 1 pins the worker to the first processor only.
            Kernel32.SetThreadAffinityMask(Kernel32.GetCurrentThread(),
                new UIntPtr(1));


            while (true)
            {
                frameEvent.WaitOne();

                RtpFrame frame;
                Action<RtpFrame> callback;
                lock (decompressAsynchronouslyData)
                {
                    frame = decompressAsynchronouslyData.rtpFrame;
                    // The slot is emptied under the lock so a concurrent Clear or RequestCallback
                    // cannot release the frame the callback is about to use.
                    decompressAsynchronouslyData.rtpFrame = null;
                    callback = decompressAsynchronouslyData.callback;
                }

                // The frame can be null when Clear ran between the Set and the wake-up.
                if (frame != null)
                {
                    callback(frame);


                }
            }
        }
        public void Dispose()
        {
            thread.Abort();
            GC.SuppressFinalize(this);
        }
        class DecompressAsynchronouslyData
        {
            public RtpFrame rtpFrame;
            public Action<RtpFrame> callback;
        }
    }
}
