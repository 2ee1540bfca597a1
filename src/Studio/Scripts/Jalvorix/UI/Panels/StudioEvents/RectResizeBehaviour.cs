/*
 * Raises _onResize with the RectTransform's size when its width or height changes by at least one
 * whole unit, checked each LateUpdate. Sizes are compared after truncating to int, so 200.7 to
 * 200.2 raises nothing while 199.9 to 200.1 does. The first check after each enable compares both
 * axes whatever the flags say; after that only the chosen axes count.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class RectResizeBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UnityEventVector2 _onResize;
    
        /// <summary>
        /// Starts at (0,0), so the first check fires for any rect at least one unit wide or tall;
        /// it keeps its value across disable and enable.
        /// </summary>
        private Vector2 _previousSize;

        private RectTransform _trans;

        /// <summary>
        /// With neither this nor the height flag set, only the first check after enable can fire,
        /// and _previousSize is not updated afterwards.
        /// </summary>
        [SerializeField]
        private bool _triggerOnWidthResize;

        [SerializeField]
        private bool _triggerOnHeightResize;

        /// <summary>
        /// Cleared on enable to force the both-axes check on the next LateUpdate.
        /// </summary>
        private bool _once;
    
        private void Start()
        {
            _trans = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            _once = false;
        }

        private void LateUpdate()
        {
            CheckAndTrigger();
        }

        private void CheckAndTrigger()
        {
            // The first frame after enable fires if width or height differs from the last stored
            // size.
            if (!_once)
            {
                _once = true;
                var rect = _trans.rect;
                if ((int) rect.width != (int) _previousSize.x || (int) rect.height != (int) _previousSize.y)
                {
                    _onResize.Invoke(rect.size);
                }
                _previousSize = rect.size;
                return;
            }
        
            // With both axes chosen, a change of either axis fires.
            if (_triggerOnWidthResize && _triggerOnHeightResize)
            {
                var rect = _trans.rect;
            
                if ((int) rect.width != (int) _previousSize.x || (int) rect.height != (int) _previousSize.y)
                {
                    _onResize.Invoke(rect.size);
                }
            
                _previousSize = rect.size;
            }
            else if (_triggerOnWidthResize)
            {
                // A height change alone does not fire here, but the stored size still takes the
                // new height.
                var rect = _trans.rect;
            
                if ((int) rect.width != (int) _previousSize.x)
                {
                    _onResize.Invoke(rect.size);
                }
            
                _previousSize = rect.size;
            }
            else if (_triggerOnHeightResize)
            {
                // A width change alone does not fire here, but the stored size still takes the new
                // width.
                var rect = _trans.rect;

                if ((int) rect.height != (int) _previousSize.y)
                {
                    _onResize.Invoke(rect.size);
                }

                _previousSize = rect.size;
            }
        }
    }

    /// <summary>
    /// Serializable Vector2 event so _onResize can be wired in the inspector.
    /// </summary>
    [System.Serializable]
    public class UnityEventVector2 : UnityEngine.Events.UnityEvent<Vector2>
    {
    
    }
}
