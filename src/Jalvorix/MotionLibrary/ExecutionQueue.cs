using System;
using System.Collections.Generic;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Runs queued actions on the update loop, in insertion order, at most one per Update.
    /// </summary>
    [QueueInjectable(true)]
    class ExecutionQueue : IDisposable
    {
        private object thisLock = new object();

        private List<Action> actions = new List<Action>();

        public ExecutionQueue()
        {
            MotionLibraryRuntime.I.OnUpdate += Update;
        }

        private void Update()
        {
            if (actions.Count > 0)
            {
                lock (thisLock)
                {
                    // The action runs while the lock is held, so other threads calling Execute
                    // wait for it. If it throws, it has already been removed and does not run
                    // again next Update.
                    Action action = actions[0];
                    actions.RemoveAt(0);
                    action.Invoke();
                }
            }
        }

        public void Execute(Action action)
        {
            lock (thisLock)
            {
                actions.Add(action);
            }
        }

        /// <summary>
        /// Pending actions are dropped, not run.
        /// </summary>
        public void Dispose()
        {
            MotionLibraryRuntime.I.OnUpdate -= Update;
            actions.Clear();
        }
    }
}
