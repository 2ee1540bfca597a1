/*
 * Makes the most recently awakened instance available as a static singleton, and passes each task
 * given to Execute to the inherited main-thread queue.
 */
using System;

using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit3.dev.scripts.Shared;

namespace Jalvorix.Smartsuit.Studio.API
{
    public class MainThread : Threadable, IExecutor
    {
        public static MainThread I { get; private set; }

        void Awake()
        {
            I = this;
        }

        public void Execute(Action task)
        {
            AddTaskToMainThread(task); 
        }
    }
}
