/*
 * Looks up a clip by a string using the inherited FindValue and passes the result to onLookUp.
 */
using System;
using Jalvorix.MotionLibrary;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.GenericBehaviours
{
    [Serializable]
    class DataSourceClipManyLookupBehaviour : DataSourceManyLookupBehaviour<MotionLibraryClip>
    {
        [SerializeField] protected DataSourceClipLookupBehaviour.UnityEventClip onLookUp;
    
        public override void LookUp(string value)
        {
            onLookUp?.Invoke(FindValue(value));
        }
    }
}
