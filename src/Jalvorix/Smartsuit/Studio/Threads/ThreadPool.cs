/*
 * ThreadQueue runs batches of tasks on a .NET thread-pool thread. AssignTask appends to a waiting
 * list, and once no batch is running, LateUpdate moves the whole list into a served batch and
 * starts it. For each task, beforeAction and callback are handed to AddTaskToMainThread, and
 * action runs on the worker between them. ThreadWorkers keeps at most one task per key, with a
 * newer assignment replacing the older one, and clears that set whenever a worker slot is free.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Jalvorix.Smartsuit3.dev.scripts.Shared;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Threads {

	public class ThreadedTask {
		public Action beforeAction;
		public ThreadedAction action;
		public Action callback;
	}
	public class ThreadQueue : Threadable {

		/// <summary>
		/// Creates a dedicated GameObject so Dispose can destroy the queue along with it; the owner
		/// is queried before each task.
		/// </summary>
		public static ThreadQueue Create(IThreadOwner owner) {
			var obj = new GameObject("ThreadPool");
			var queue = obj.AddComponent<ThreadQueue>();
			queue.owner = owner;
			queue.ownerComp = owner.gameObject;
			return queue;
		}

		
		private List<ThreadedTask> queueTasks = new List<ThreadedTask>();
		private List<ThreadedTask> servedTasks = new List<ThreadedTask>();

		private bool currentlyProcessing = false;

		public IThreadOwner owner;
		public GameObject ownerComp;

		public void Dispose() {
			Destroy(gameObject);
		}

		public void AssignTask(ThreadedTask task) {
			queueTasks.Add(task);
		}

		public void ClearUnserved() {
			queueTasks.Clear();
		}

		void LateUpdate() {
			// Only one batch runs at a time, and tasks assigned meanwhile wait in queueTasks.
			if (currentlyProcessing) {
				return;
			}

			if (servedTasks.Count == 0) {
				servedTasks.AddRange(queueTasks);
				queueTasks.Clear();
			}

			if (servedTasks.Count > 0) {
				currentlyProcessing = true;
				ThreadPool.QueueUserWorkItem(new WaitCallback(stateInfo => {
					try {
						for(int i = 0;i < servedTasks.Count; i++) {
							// When the owner reports it is no longer alive, the rest of the batch
							// is dropped; finally still clears it and frees the queue.
							if (!owner.Alive()) {
								return;
							}

							if (servedTasks[i].beforeAction != null) {
								AddTaskToMainThread(servedTasks[i].beforeAction);
							}
							if (servedTasks[i].action != null) {
								servedTasks[i].action();
							}
							if (servedTasks[i].callback != null) {
									
									AddTaskToMainThread(servedTasks[i].callback);
							}
						}
					} catch(Exception e) {
						// An exception in any task is logged and ends the whole batch, so the
						// remaining tasks are not run.
						Debug.LogError("Failed to execute threaded action " + e.Message + "\n" + e.StackTrace);
					} finally {
						currentlyProcessing = false;
						servedTasks.Clear();
					}

				}));
			}
		}
	}
	
	/// <summary>
	/// This class provides mthod call automations on multiple threads to distribute workload
	/// 
	/// mthod called multiple times before the result is processed will only be processed once.
	/// </summary>
	public class ThreadWorkers : Threadable {

		/// <summary>
		/// Set in Awake, so the static AssignTask needs an instance to have woken first.
		/// </summary>
		private static ThreadWorkers I;

		private Dictionary<string, ThreadedTask> keyToTasks = new Dictionary<string, ThreadedTask>();

		public int workersSize;
		private Thread[] workers;
		private bool[] workerAtWork;

		object obj;

		void Awake () {

			I = this;

			// workersSize must be set before Awake, because both arrays are sized from it only
			// once.
			workers = new Thread[workersSize];
			workerAtWork = new bool[workersSize];
		}

		void ThreadRun () {

		}

		/// <summary>
		/// A task under an existing key overwrites the earlier one.
		/// </summary>
		public static void AssignTask (string key, ThreadedTask task) {
			if (!I.keyToTasks.ContainsKey(key)) {
				I.keyToTasks.Add(key, task);
			} else {
				I.keyToTasks[key] = task;
			}
		}

		void LateUpdate () {
			if (GetAvailableWorker() != -1) {
				var curTasks = new List<ThreadedTask>(keyToTasks.Values); //multiple entrance protection - probably not needed in single thread
				keyToTasks.Clear(); // Reset tasks so that during processing new tasks can have new object.
			}
		}

		private void Execute (int workerIndex, List<ThreadedTask> task) {

		}

		/// <summary>
		/// Returns the first idle slot index, or -1 when all slots are busy or workersSize is zero.
		/// </summary>
		int GetAvailableWorker () {
			for (int i = 0;i < workersSize; i++) {
				if (!workerAtWork[i]) {
					return i;
				}
			}
			return -1;
		}

	}
}
