/*
 * Adjusts this element's minimum height each frame so that the parent's actual layout height moves
 * toward its desired height.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.ActivityBar
{
    [RequireComponent(typeof(LayoutElement))]
    public class FlexibleHeight : MonoBehaviour
    {
        [SerializeField] private float _minHeight = 300;
        private IWantToKnowMySize _sizable;

        #region MonoBehaviour

        private void Start()
        {
            _transform = this.GetComponentPerformance<RectTransform>();
            // A parent IWantToKnowMySize must exist, as LateUpdate reads it without a check.
            _sizable = this.GetComponentInParentPerformance<IWantToKnowMySize>();
            _element = this.GetComponentPerformance<LayoutElement>();
        }

        private void LateUpdate()
        {
            // Positive when the layout is taller than wanted; for example, actual 900 and desired
            // 800 give 100.
            var expected = _sizable.ActualLayoutHeight - _sizable.DesiredLayoutHeight;
            var toSet = _element.minHeight - expected;
            // With minHeight 500 and an excess of 100, the new value is 400; it is never set below
            // _minHeight and is rounded to whole units.
            toSet = Mathf.Round(Mathf.Max(_minHeight, toSet));
            _element.minHeight = toSet;
        }

        #endregion

        private RectTransform _transform;
        private LayoutElement _element;
    }
}
