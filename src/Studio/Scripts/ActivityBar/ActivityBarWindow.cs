/*
 * Exposes the activity bar window as the floating panel for its identity, and reports the height
 * its container actually has so that child layout code can compare it with the desired height.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.ActivityBar
{
    public class ActivityBarWindow : FloatingPanel, IWantToKnowMySize
    {
        [SerializeField] private RectTransform _container;

        #region FloatingPanel

        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.ACTIVITY_PANEL;

        #endregion

        #region IWantToKnowMySize

        public float DesiredLayoutHeight { get; set; }
        /// <summary>
        /// Read live from the container's rect, so it follows the latest layout pass.
        /// </summary>
        public float ActualLayoutHeight => _container.rect.height;

        #endregion
    }
}
