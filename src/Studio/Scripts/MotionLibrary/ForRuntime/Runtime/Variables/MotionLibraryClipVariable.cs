/*
 * Variable asset holding a clip taken from the nearest parent data view entry of an object, from a
 * given search entry, or cleared.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryClip.asset", menuName = "Studio/Motion Library/Variables/Clip")]
    class MotionLibraryClipVariable : Variable<MotionLibraryClip>
    {
        public void SetFromContext(GameObject gameObject)
        {
            var data = gameObject.GetComponentInParentPerformance<IDataViewEntry<MotionLibraryClip>>()?.Value;
            // When no entry or clip is found, the current value is left unchanged.
            if (data != null)
            {
                this.Value = data;
            }
        }
        
        /// <summary>
        /// Unlike SetFromContext, this stores the entry's value even when it is null. A null entry
        /// throws NullReferenceException.
        /// </summary>
        public void SetExplicitly(MotionLibraryClipSearchEntry clip)
        {
            this.Value = clip.Value;
        }
        
        public void SetNull()
        {
            Value = null;
        }
    }
}
