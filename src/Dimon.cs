using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues actions from any thread and runs them on the main thread during this component's Update.
/// </summary>
public class Dimon : MonoBehaviour
{
    static List<Action> tasks = new List<Action>();
    static object thisLock = new object();

    internal void Update()
    {
        // The count is read without the lock, so a task added at that moment may wait until the
        // next frame.
        if (tasks.Count > 0)
        {
            lock (thisLock)
            {
                // Tasks run while the lock is held, so a task that queues another task on a
                // different thread will block until the batch ends.
                Action[] batch = tasks.ToArray();
                foreach (Action task in batch)
                {
                    try
                    {
                        task();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"{e.Message} :: {e.StackTrace}");
                    }
                }

                tasks.RemoveRange(0, batch.Length);
            }
        }
    }

    /// <summary>
    /// Adds a task to the dispatcher for execute it on the next frame. Tasks will be added to a list and ran all at once.
    /// </summary>
    /// <param name="task"></param>
    public static void AddDimonTask(Action task)
    {
        lock (thisLock)
            tasks.Add(task);
    }
    

    protected void OnDestroy()
    {
        // The list is static, so destroying any instance drops tasks queued by every caller.
        tasks.Clear();
    }
}
