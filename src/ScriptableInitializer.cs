/*
 * Holds a static Unix-seconds run ID, set on the first IsInitialized or MarkAsInitialized call and
 * kept afterwards. An object counts as initialised when its timestamp equals that ID.
 */
using System;
using UnityEngine;

public class ScriptableInitializer : MonoBehaviour
{
    public static long RunTimeID;
    private static bool initialized = false;

    private static void Initialize()
    {
        RunTimeID = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        initialized = true;
    }

    public static bool IsInitialized(IInitializeOnTimestamp obj)
    {
        if (!initialized)
        {
            Initialize();
        }

        // The double negation reduces to equality with the run ID.
        return !(obj.timestamp != RunTimeID);
    }

    public static void MarkAsInitialized(IInitializeOnTimestamp obj)
    {
        if (!initialized)
        {
            Initialize();
        }
        obj.timestamp = RunTimeID;
    }
}
