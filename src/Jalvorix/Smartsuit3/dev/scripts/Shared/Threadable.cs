/*
 * Queues actions from any thread and runs them on Unity's main thread during Update. Subclasses
 * enqueue work with AddTaskToMainThread, and an exception in one task is logged without stopping
 * the rest of the batch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit3.dev.scripts.Shared
{
    public class Threadable : MonoBehaviour
    {
        List<Action> tasks = new List<Action>();
        readonly object thisLock = new object();

        protected void Update()
        {
            if (tasks.Count > 0)
            {
                lock (thisLock)
                {
                    // Snapshot the queue under the lock so RemoveRange drops exactly the tasks
                    // that ran. The lock is re-entrant, so a task that enqueues another on this
                    // thread keeps the new one for the next frame.
                    Action[] pending = tasks.ToArray();
                    foreach (Action task in pending)
                    {
                        try
                        {
                            task();
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message + " :: " + e.StackTrace);
                        }
                    }

                    tasks.RemoveRange(0, pending.Length);
                }
            }
        }

        protected void AddTaskToMainThread(Action task)
        {
            lock (thisLock)
            {
                tasks.Add(task);
            }
        }

        /// <summary>
        /// Queued tasks that have not yet run are discarded.
        /// </summary>
        protected virtual void OnDestroy()
        {
            tasks.Clear();
        }
    }
}
