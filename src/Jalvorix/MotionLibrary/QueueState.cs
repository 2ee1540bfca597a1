/*
 * Runs queued asynchronous jobs one at a time through a process-wide singleton. Each item starts
 * its work with Run and signals completion through its Task, which the queue waits on before
 * moving to the next item.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Jalvorix.MotionLibrary
{
    public class AsyncQueueItem : IAsyncQueueItem
    {
        public Task Task { get; }
        public void Run()
        {
            _action();
        }

        private Action _action;

        public AsyncQueueItem(Task task, Action action)
        {
            Task = task;
            _action = action;
        }
    }

    public class AsyncQueue
    {
        private List<IAsyncQueueItem> _queue;
        private bool _evaluating;
        private static AsyncQueue _instance;
        public static AsyncQueue Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new AsyncQueue();
                }
                return _instance;
            }
        }


        private int failsafe_timeout = 5000;
        private AsyncQueue()
        {
            _queue = new List<IAsyncQueueItem>();
        }

        public void AddToQueue(IAsyncQueueItem item)
        {
            // The queue holds at most two items. Index 0 may already be running, so a new item
            // replaces the waiting one: with [A, B], adding C gives [A, C], and B is dropped
            // without running.
            if(_queue.Count == 2)
            {
                _queue.RemoveAt(1);
            }
            _queue.Add(item);
        }

        public async void EvaluateQueue()
        {

            // A second call while the loop is running returns at once; the running loop picks up
            // any items added in the meantime.
            if (_evaluating)
            {
                return;
            }
            _evaluating = true;
            while (_queue.Count > 0)
            {
                try
                {
                    _queue[0].Run();
                    // Waits up to 5000 ms. A task still pending after that is logged as a timeout,
                    // and the queue moves on without it.
                    Task completedTask = await Task.WhenAny(_queue[0].Task, Task.Delay(failsafe_timeout));
                    if (completedTask != _queue[0].Task)
                    {
                        throw new TimeoutException("Unexpected timeout from a SearchController task.");
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
                finally
                {
                    // The head is removed only after this pause, so it stays at index 0 and cannot
                    // be replaced by AddToQueue while it finishes.
                    await Task.Delay(500);
                    _queue.RemoveAt(0);
                }
            }
            _evaluating = false;
        }

    }
}
