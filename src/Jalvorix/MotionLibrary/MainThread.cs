/*
 * Queues actions from any thread and runs them during the runtime's update event. The constructor
 * subscribes Update to MotionLibraryRuntime.I.OnUpdate, AddTaskToMainThread appends under a lock,
 * and each Update runs a snapshot of the queue. Disposing unsubscribes and drops any tasks still
 * queued.
 */
using System;
using System.Collections.Generic;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = MLDebug;

namespace Jalvorix.MotionLibrary {


    [StoreInjectable(global: true)]
    internal class MainThread:IDisposable {

        List<Action> tasks = new List<Action>();
        object thisLock=new object();

        public MainThread() {
            
            MotionLibraryRuntime.I.OnUpdate += Update;

        }

        protected void Update() {

            // This count is read outside the lock and only lets an empty queue skip locking; a
            // task added at the same moment runs on a later update.
            if (tasks.Count == 0) return;
            
            // The lock is held while tasks run, so a task that posts another task re-enters the
            // same lock on this thread and queues it for the next update.
            lock (thisLock) {

                // RemoveRange later deletes only the first pending.Length entries, which are the
                // ones run here, so anything appended while they ran stays queued.
                var pending = tasks.ToArray();
                foreach (var task in pending)
                    try {
                        task.Invoke();
                    }
                    catch (Exception e) {
                        Debug.LogError(e.Message + " :: " + e.StackTrace);
                    }

                tasks.RemoveRange(0, pending.Length);
            }

        }

        public void AddTaskToMainThread(Action task) {
            lock (thisLock) {
                tasks.Add(task);
            }
        }

        protected void OnDestroy() {
            MotionLibraryRuntime.I.OnUpdate -= Update;
            tasks.Clear();
        }


        void Dispose() {
            OnDestroy();
        }

        /// <summary>
        /// Both Dispose methods do the same work; this explicit one is the one reached through a
        /// using block or an IDisposable reference.
        /// </summary>
        void IDisposable.Dispose() {
            OnDestroy();
        }

    }
}
