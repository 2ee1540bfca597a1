/*
 * Holds a T fetched on demand: reading Value while the subclass reports not Ready starts the
 * fetcher unless one is running, and returns the current, possibly default, value at once. A
 * failed fetch is logged and clears the running flag, so the next read retries.
 */
using System;
using UnityEngine.Networking;

abstract class ArbitaryResource<T>
{
    private Func<System.Threading.Tasks.Task<T>> fetcher;
    protected T _value;
    private bool fetchRunning;

    public abstract bool Ready { get; }

    public T Value
    {
        get
        {
            if (!Ready && !fetchRunning)
            {
                fetchRunning = true;
                GetValue();
            }

            return _value;
        }
    }

    private async void GetValue()
    {
        fetchRunning = true;
        try
        {
            _value = await fetcher();
        }
        catch (Exception e)
        {
            MLDebug.LogError(e.Message);
        }
        fetchRunning = false;
    }

    public static implicit operator T(ArbitaryResource<T> obj)
    {
        if (obj != null) return obj.Value;
        else return default(T);
    }

    public void SetValue(T value)
    {
        this._value = value;
    }

    public void SetFetcher(Func<System.Threading.Tasks.Task<T>> fetcher)
    {
        this.fetcher = fetcher;
    }
}
