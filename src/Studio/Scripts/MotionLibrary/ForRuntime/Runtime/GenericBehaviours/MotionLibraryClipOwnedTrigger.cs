/*
 * Bool trigger that is true when the entitlements contain the clip found on the nearest parent
 * data view entry of the context object.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.GenericBehaviours
{
    public class MotionLibraryClipOwnedTrigger : UnityBoolGenericTrigger
    {
        [SerializeField] GameObject _context;
        [SerializeField] MotionLibraryEntitlementDataSource _entitlements;

        MotionLibraryClip _clip;

        /// <summary>
        /// The clip is resolved here, so it is refreshed when the base Dirty method calls OnEnable.
        /// </summary>
        protected override void OnEnable()
        {
            _clip = _context.GetComponentInParentPerformance<IDataViewEntry<MotionLibraryClip>>()?.Value;
        }
        
        protected override bool GetValue()
        {
            // Ownership is checked by the clip's AsValue text.
            return _entitlements.ContainsValue($"{_clip?.AsValue()}");
        }
    }
}
