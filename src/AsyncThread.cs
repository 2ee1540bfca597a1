using System;
using System.Threading;

/// <summary>
/// Runs work on a new thread or hands it back to the main thread through Dimon's queue.
/// </summary>
public static class AsyncThread
{
    public static void RunOnMainThread(Action action)
    {
        Dimon.AddDimonTask(action);
    }

    public static void RunOnNewThread(Action action)
    {
        new Thread(() => action()) { IsBackground = true }.Start();
    }
}
