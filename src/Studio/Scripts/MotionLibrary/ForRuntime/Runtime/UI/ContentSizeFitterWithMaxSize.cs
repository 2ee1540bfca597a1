using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI {
    /// <summary>
    /// Resizes a RectTransform to fit the size of its content
    /// </summary>

    public class ContentSizeFitterWithMaxSize : ContentSizeFitter {
        /// <summary>
        /// Only read when horizontal fit is constrained; left at 0 it collapses the fitted width to
        /// 0.
        /// </summary>
        [EnableIf("@m_HorizontalFit != FitMode.Unconstrained")][SerializeField]
        private float _maxWidth = 0;

        /// <summary>
        /// Only read when vertical fit is constrained; left at 0 it collapses the fitted height to
        /// 0.
        /// </summary>
        [EnableIf("@m_VerticalFit != FitMode.Unconstrained")][SerializeField]
        private float _maxHeight = 0;

        [NonSerialized] private RectTransform m_Rect;

        private RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                    m_Rect = GetComponent<RectTransform>();
                return m_Rect;
            }
        }

        /// <summary>
        /// Calculate and apply the horizontal component of the size to the RectTransform
        /// </summary>
        public override void SetLayoutHorizontal() {
            // The base fit sets the preferred or min size first, so the cap below clamps that
            // result, e.g. preferred 500 with max 300 gives 300.
            base.SetLayoutHorizontal();
            if (m_HorizontalFit != FitMode.Unconstrained) {
                var size = rectTransform.sizeDelta;
                size.x = Mathf.Min(size.x, _maxWidth);
                rectTransform.sizeDelta = size;
            }
        }

        /// <summary>
        /// Calculate and apply the vertical component of the size to the RectTransform
        /// </summary>
        public override void SetLayoutVertical() {
            // Same order as the horizontal pass: fit first, then clamp to the max height.
            base.SetLayoutVertical();
            if (m_VerticalFit != FitMode.Unconstrained) {
                var size = rectTransform.sizeDelta;
                size.y = Mathf.Min(size.y, _maxHeight);
                rectTransform.sizeDelta = size;
            }
        }
    }
}
