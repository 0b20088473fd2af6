using System;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;

namespace Timber_and_Stone.Utility
{
    /// <summary>
    /// Can run functions from another thread in a thread-safe manner on every frame.
    /// Use Dispatch() to queue functions that are executed on the main thread during LateUpdate.
    /// </summary>
    public class UnityThreading : MonoBehaviour
    {
        /// <summary>
        /// This is set by whichever instance wakes first, including duplicates that get destroyed.
        /// </summary>
        private static int MainThreadID; //no need to make this more complex

        public delegate void TaskAction();

        private class Task : IDisposable, ITask
        {
            private readonly object sync = new object();
            /// <summary>
            /// The event stays set after execution, so any number of waiters are released. It is
            /// created unsignalled.
            /// </summary>
            private readonly ManualResetEvent wait = new ManualResetEvent(false);
            private TaskAction action;
            private bool disposed;
            public volatile bool _isDone;

            public Task(TaskAction action)
            {
                this.action = action;
                this._isDone = false;
            }

            public bool isDone
            {
                get { return _isDone; }
            }

            public void Execute()
            {
                // If the action throws, the task is still marked done and waiters are released.
                try
                {
                    action();
                }
                finally
                {
                    _isDone = true;
                    wait.Set();
                }
            }

            public void Wait()
            {
                // This check only skips the wait when the task is already done; the event still
                // covers a race with Execute.
                if (!_isDone)
                {
                    wait.WaitOne();
                }
            }
            /// <summary>
            /// Returns silently on timeout, so callers must check isDone to know whether the task
            /// ran.
            /// </summary>
            public void Wait(int millisecondsTimout)
            {
                if (!_isDone)
                {
                    wait.WaitOne(millisecondsTimout);
                }
            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            protected void Dispose(bool disposing)
            {
                if (disposed)
                    return;
                disposed = true;
            }
            ~Task()
            {
                Dispose(false);
            }
        }

        public interface ITask
        {
            bool isDone { get; }
            void Wait();
            void Wait(int millisecondsTimout);
        }

        private static UnityThreading instance = null;
        private static Queue<Task> queue = new Queue<Task>();
        private static object sync = new object();

        /// <summary>
        /// Dispatch an action to be executed on the main thread. The returned task can be waited on until its execution is completed.
        /// To avoid deadlock issues, do not wait on the task from the main thread itself.
        /// </summary>
        /// <param name="action">Action to execute</param>
        public static ITask Dispatch(TaskAction action)
        {
            var t = new Task(action);

            lock (sync)
            {
                queue.Enqueue(t);
            }

            return t;
        }

        void Awake()
        {
            
            MainThreadID = Thread.CurrentThread.ManagedThreadId;
            if (instance == null)
                instance = this;
            else
            if (instance != this)
                Destroy(gameObject);
        }

        void LateUpdate()
        {
            while (true)
            {
                Task t;

                lock (sync)
                {
                    // Only the dequeue is locked, so actions run outside the lock and may dispatch
                    // more tasks. Those new tasks run in this same loop during the same frame.
                    if (!queue.Dequeue(out t))
                        break;
                }

                t.Execute();
            }
        }
    }
}
