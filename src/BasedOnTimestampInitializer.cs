/*
 * Marks objects as initialised by copying a Unix-seconds run ID into their timestamp; building any
 * instance resets the shared static ID.
 */
using System;
using UnityEngine;

public class BasedOnTimestampInitializer
{
    private static long RunTimeID;

    public BasedOnTimestampInitializer()
    {
        RunTimeID = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public bool IsInitialized(IInitializeOnTimestamp obj)
    {
        return (obj.timestamp == RunTimeID);
    }

    public void MarkAsInitialized(IInitializeOnTimestamp obj)
    {
        obj.timestamp = RunTimeID;
    }
}
