/*
 * Bool trigger that is true when the cart contains the clip found on the nearest parent data view
 * entry of the context object.
 */
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.GenericBehaviours
{
    public class MotionLibraryClipInCartTrigger : UnityBoolGenericTrigger
    {
        [SerializeField] GameObject _context;
        [SerializeField] MotionLibraryCartItemDataSource _cart;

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
            // The cart is checked by the clip's AsValue text.
            return _cart.ContainsValue($"{_clip?.AsValue()}");
        }
    }
}
