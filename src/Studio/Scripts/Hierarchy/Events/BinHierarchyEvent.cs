/*
 * Reports, through three bool UnityEvents, whether the hierarchy element of the
 * IHaveHierarchyElement found on this object or its parents resolves to a Bin, and whether that
 * bin has a face and a suit actor. Each LateUpdate resolves the bin, face and actor and compares
 * them by reference with the previous frame's. An event fires only when its reference changed,
 * except that all three fire on the first frame after enabling.
 */
using UnityEngine;
using UnityEngine.Events;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Jalvorix;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Hierarchy.Events {
    [System.Serializable]
    public class UnityEventBool : UnityEvent<bool> {
        
    }
    
    
    public class BinHierarchyEvent : MonoBehaviour {
        /// <summary>
        /// Looked up again on every access, so each LateUpdate repeats the parent search.
        /// </summary>
        private IHaveHierarchyElement ElementProvider => GetComponentInParent<IHaveHierarchyElement>();

        /// <summary>
        /// Cleared in OnEnable so that the first frame after re-enabling fires all three events
        /// even if nothing changed.
        /// </summary>
        private bool _firedOnce;

        [SerializeField]
        private UnityEventBool _binConnected;
        [SerializeField]
        private UnityEventBool _faceConnected;
        [SerializeField]
        private UnityEventBool _suitConnected;
        
        private void OnEnable() {
            _firedOnce = false;
        }

        private bool _previousHasFace;
        private bool _previousHasSuit;
        private bool _previousHasBin;

        private global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin _previousBin;
        private Definitions.Face.Face _previousFace;
        private SmartsuitStudioActor _previousActor;

        [SerializeField]
        private bool _debug;
        
        private void LateUpdate() {
            var bin = GetBin(ElementProvider.HierarchyElement);
            var face = bin?.BinFace;
            // A bin with no BinSuit gives a null actor here.
            var actor = bin?.BinSuit?.Actor;

            if (_debug) {
                Debug.Log($"BinMaterialEvent evaluating : {bin != null}, {face != null}, {actor != null}");
            }

            // The comparison is by reference, so swapping one bin for another fires
            // _binConnected(true) again even though the bool is unchanged.
            if (!_firedOnce || bin != _previousBin) {
                _binConnected.Invoke(bin != null);
            }

            if (!_firedOnce || face != _previousFace) {
                _faceConnected.Invoke(face != null);
            }

            if (!_firedOnce || actor != _previousActor) {
                _suitConnected.Invoke(actor != null);
            }

            _previousBin = bin;
            _previousFace = face;
            _previousActor = actor;

            _firedOnce = true;
        }
        
        /// <summary>
        /// Returns the element itself when it is a Bin, or the parent of an actor or face when that
        /// parent is a Bin. Any other element, or a null one, gives null.
        /// </summary>
        private static global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin GetBin(IHierarchyElement element) {
            switch (element) {
                case global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin answer:
                    return answer;
                case SmartsuitStudioActor smartsuitStudioActor when smartsuitStudioActor.Parent is global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin answer1:
                    return answer1;
                case Definitions.Face.Face _ when element.Parent is global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin answer2:
                    return answer2;
            }

            return null;
        }
    }
}
