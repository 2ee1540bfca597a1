/*
 * Looks up a clip by its value and forwards the result to onLookUp.
 */
using System;
using Jalvorix.MotionLibrary;
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.MotionLibrary;

[Serializable]
internal class DataSourceClipLookupBehaviour : DataSourceLookupBehaviour<MotionLibraryClip>
{
    [SerializeField]
    protected UnityEventClip onLookUp;

    public override void LookUp(string value)
    {
        var clip = FindValue(value);
        // A missing value invokes the event with null, so listeners must handle a null clip.
        onLookUp?.Invoke(clip);
    }

    [Serializable]
    internal class UnityEventClip : UnityEvent<MotionLibraryClip>
    {
    }
}
