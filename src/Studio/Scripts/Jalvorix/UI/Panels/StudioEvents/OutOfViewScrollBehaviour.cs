/*
 * Tracks whether this item overlaps its enclosing ScrollRect and raises _onVisibleAreaChange with
 * the result when that changes. Each LateUpdate compares the item's world rect with the scroll
 * rect's world rect, scaled by the UI scale factor. The scroll rect's rect comes from a static
 * cache shared by all instances, so items under the same ScrollRect compute it once per frame. The
 * first frame after enable always fires, and IsVisibleOnScreen holds the latest result for
 * IVisibleOnScreenProvider users.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class OutOfViewScrollBehaviour : MonoBehaviour, IVisibleOnScreenProvider
    {
        [SerializeField]
        private UnityEventBool _onVisibleAreaChange;

        public bool IsVisibleOnScreen { get; private set; }

        private RectTransform _myTransform;
        private RectTransform _content;

        private bool _firedOnce;

        /// <summary>
        /// Keyed by the ScrollRect's RectTransform; the stored frame number tells whether the
        /// cached rect is current.
        /// </summary>
        private static readonly Dictionary<RectTransform,ParentRect> _dictionary = new Dictionary<RectTransform, ParentRect>();
        private struct ParentRect
        {
            public int evaluationFrame;
            public Rect worldRect;
        }
        
        private void Start()
        {
            _myTransform = (RectTransform) transform;
            // The ScrollRect's own RectTransform, searched for on this object and its parents.
            _content = GetComponentInParent<ScrollRect>().GetComponent<RectTransform>();
        }

        private Rect GetContentWorldRect()
        {
            if (_dictionary.ContainsKey(_content))
            {
                var rect = _dictionary[_content];
                // Recomputes at most once per frame; later items in the same frame reuse the
                // cached rect.
                if (rect.evaluationFrame != Time.frameCount)
                {
                    rect.evaluationFrame = Time.frameCount;
                    rect.worldRect       = _content.GetWorldRect();
                    // ParentRect is a struct, so the changed copy must be written back or the
                    // cache would keep the old frame and rect.
                    _dictionary[_content] = rect;
                }

                return rect.worldRect;
            }

            var parentRect = new ParentRect()
            {
                evaluationFrame = Time.frameCount,
                worldRect = _content.GetWorldRect()
            };
            _dictionary[_content] = parentRect;
            return parentRect.worldRect;
        }

        private void OnEnable()
        {
            _firedOnce = false;
        }

        private void LateUpdate()
        {
            var item    = _myTransform.GetWorldRect();
            var parent  = GetContentWorldRect();
            // Size is multiplied but position is not, so the rect grows from its minimum corner;
            // at factor 2, a size of (400,300) becomes (800,600).
            parent.size *= UIScaler.I.scaleFactor.Value;

            var result = parent.IntersectsY(item);

            // Fires only on the first frame after enable or when visibility flips.
            if (_firedOnce && IsVisibleOnScreen == result)
                return;

            _firedOnce = true;
            IsVisibleOnScreen = result;
            _onVisibleAreaChange.Invoke(result);
        }
    }
}
