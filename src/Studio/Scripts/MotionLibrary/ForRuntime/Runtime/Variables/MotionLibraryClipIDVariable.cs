/*
 * String variable asset holding a clip ID taken from the nearest parent data view entry of a given
 * object.
 */
using Studio.Scripts.Definitions.Performance;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Variables
{
    [CreateAssetMenu(order = 100, fileName = "MotionLibraryClipID.asset", menuName = "Studio/Motion Library/Variables/ClipID (string)")]
    class MotionLibraryClipIDVariable : StringVariable
    {
        public void SetFromContext(GameObject gameObject)
        {
            var data = gameObject.GetComponentInParentPerformance<IDataViewEntry<MotionLibraryClip>>()?.Value;
            // When no entry or clip is found, the current value is left unchanged.
            if (data != null)
            {
                this.Value = data.ID;
            }
        }
        
        /// <summary>
        /// Clears the ID explicitly.
        /// </summary>
        public void SetNull()
        {
            Value = null;
        }
    }
}
