/*
 * Event assets that notify registered listeners with zero, one or two arguments. Listeners join
 * with RegisterListener and leave with UnregisterListener, and Raise calls them from the last
 * registered to the first. The one- and two-argument versions catch and log each listener's
 * exception and carry on with the remaining listeners.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Common base shared by every event asset, whatever its arguments.
/// </summary>
public class StudioEventBaseArgs : ScriptableObject
{
}

public abstract class StudioEventBaseArgs0 : StudioEventBaseArgs
{
    private List<IStudioEventListenerBaseArgs0> listeners = new List<IStudioEventListenerBaseArgs0>();

    [ContextMenu("Raise event")]
    public void Raise()
    {
        // Walking backwards lets a listener unregister itself during its callback without skipping
        // the listeners still to be called. In this version, an exception from one listener ends
        // the raise for those not yet called.
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            listeners[i].OnEventRaised();
        }
    }

    public void RegisterListener(IStudioEventListenerBaseArgs0 listener)
    {
        // A listener already in the list is not added again, so each listener gets one call per
        // raise.
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public void UnregisterListener(IStudioEventListenerBaseArgs0 listener)
    {
        // Unregistering a listener that was never registered does nothing.
        if (listeners.Contains(listener))
        {
            listeners.Remove(listener);
        }
    }
}

public class StudioEventBaseArgs1<T> : StudioEventBaseArgs
{
    private List<IStudioEventListenerBaseArgs1<T>> listeners = new List<IStudioEventListenerBaseArgs1<T>>();

    [SerializeField] T val1;

    [ContextMenu("Raise event")]
    public void Raise(T arg)
    {
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            try
            {
                listeners[i].OnEventRaised(arg);
            }
            catch (System.Exception e)
            {
                Debug.LogError(
                    GetType().Name + " - " + (i < listeners.Count ? listeners[i].GetType().Name : "") +
                    " Failed to execute callback " + e.Message + "\n" + e.StackTrace);
            }
        }
    }

    public void RegisterListener(IStudioEventListenerBaseArgs1<T> listener)
    {
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public void UnregisterListener(IStudioEventListenerBaseArgs1<T> listener)
    {
        if (listeners.Contains(listener))
        {
            listeners.Remove(listener);
        }
    }

    private void RaiseInternal()
    {
        Raise(val1);
    }
}

public class StudioEventBaseArgs2<T1, T2> : StudioEventBaseArgs
{
    private List<IStudioEventListenerBaseArgs2<T1, T2>> listeners = new List<IStudioEventListenerBaseArgs2<T1, T2>>();

    [SerializeField] T1 val1;
    [SerializeField] T2 val2;

    [ContextMenu("Raise event")]
    public void Raise(T1 arg1, T2 arg2)
    {
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            try
            {
                // As in the one-argument version, a failing listener is logged and the loop moves
                // on to the next one.
                listeners[i].OnEventRaised(arg1, arg2);
            }
            catch (System.Exception e)
            {
                Debug.LogError(
                    GetType().Name + " - " + (i < listeners.Count ? listeners[i].GetType().Name : "") +
                    " Failed to execute callback " + e.Message + "\n" + e.StackTrace);
            }
        }
    }

    public void RegisterListener(IStudioEventListenerBaseArgs2<T1, T2> listener)
    {
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public void UnregisterListener(IStudioEventListenerBaseArgs2<T1, T2> listener)
    {
        if (listeners.Contains(listener))
        {
            listeners.Remove(listener);
        }
    }

    private void RaiseInternal()
    {
        Raise(val1, val2);
    }
}
