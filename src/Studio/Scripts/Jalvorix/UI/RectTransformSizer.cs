/*
 * Every frame, copies the reference rect's size onto this rect and shrinks the width by however
 * much the reference is wider than the maximum.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI
{
    public class RectTransformSizer : MonoBehaviour
    {
        [SerializeField] private float _maxWidth;
        [SerializeField] private RectTransform _reference;
        private RectTransform _transform;

        public float MaxWidth
        {
            get => _maxWidth;
            set => _maxWidth = value;
        }

        private void Start()
        {
            // Start runs before the first LateUpdate, so the transform is cached by the time it is
            // used.
            _transform = this.GetComponentPerformance<RectTransform>();
        }

        private void LateUpdate()
        {
            // Example: reference width 1200 and max 1000 give diff 200, so the width delta is the
            // reference's minus 200. Below 1000 the reference size is copied unchanged.
            var diff = _reference.rect.width - _maxWidth;
            if (diff < 0)
            {
                _transform.sizeDelta = _reference.sizeDelta;
                return;
            }

            _transform.sizeDelta = new Vector2(_reference.sizeDelta.x - diff, _reference.sizeDelta.y);
        }
    }
}
