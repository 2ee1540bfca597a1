/*
 * Watches a RectTransform every frame and, when its width or height changes by at least 0.0001,
 * fires one of two inspector events for that axis depending on whether the new value is at or
 * above the axis threshold. Start takes the RectTransform from this object if none was assigned.
 * LateUpdate then runs CheckAndTrigger, which compares against the size stored on the previous
 * frame and records the new size afterwards.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class RectSizeThresholdBehaviour : MonoBehaviour
    {
        private float _eps = 0.0001f;
        [SerializeField] private UnityEvent _widthGreaterOrEqual;
        [SerializeField] private UnityEvent _widthLower;
        [SerializeField] private UnityEvent _heightGreaterOrEqual;
        [SerializeField] private UnityEvent _heightLower;

        [ReadOnly]
        [LabelText("Rect Size")]
        [SerializeField]
        private Vector2 _previousSize;

        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private float _widthThreshold;
        [SerializeField] private float _heightThreshold;


        private void Start()
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
        }

        private void LateUpdate()
        {
            CheckAndTrigger();
        }


        private void CheckAndTrigger()
        {
            Rect rect = _rectTransform.rect;
            // An event fires on any change, not only on a crossing: with a width threshold of 300,
            // going from 400 to 410 fires _widthGreaterOrEqual again, and going from 310 to 290
            // fires _widthLower.
            if (!AreFloatsEqual(rect.width, _previousSize.x))
            {
                CompareWidth(rect.width);
            }

            if (!AreFloatsEqual(rect.height, _previousSize.y))
            {
                CompareHeight(rect.height);
            }

            _previousSize = rect.size;
        }

        /// <summary>
        /// Fires both axes regardless of change and leaves _previousSize untouched.
        /// </summary>
        public void Compare(Rect rect)
        {
            CompareWidth(rect.width);
            CompareHeight(rect.height);
        }

        public void CompareWidth(float width)
        {
            if (width >= _widthThreshold)
            {
                _widthGreaterOrEqual.Invoke();
                return;
            }

            _widthLower.Invoke();
        }

        public void CompareHeight(float height)
        {
            if (height >= _heightThreshold)
            {
                _heightGreaterOrEqual.Invoke();
                return;
            }

            _heightLower.Invoke();
        }

        private bool AreFloatsEqual(float f1, float f2)
        {
            return Mathf.Abs(f1 - f2) < _eps;
        }
    }
}
