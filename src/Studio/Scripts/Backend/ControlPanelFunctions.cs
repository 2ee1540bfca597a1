/*
 * Gives inspector-bindable actions for the control panel. Maximize and minimize write the shared
 * expanded flag that other code reads, and hide switches off the registered control panel's
 * visibility. Each action ignores the GameObject it is passed.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using FenroVik;
using Studio.Scripts.ActivityBar.ControlPanel;
using Studio.Scripts.ActivityBar.ControlPanel.Panels;
using UnityEngine;

namespace Studio.Scripts.Backend
{
    [CreateAssetMenu(order = 100, fileName = "ControlPanelFunctions.asset", menuName = "Studio/Backend/Control Panel Functions")]
    public class ControlPanelFunctions : ScriptableObject
    {
        [SerializeField] private DiagnosticsProfileDataSource _diagnosticsProfileDataSource;
        [SerializeField] private DataSourceActors _liveActors;
        [SerializeField] private DataSourceActors _playbackActors;
        [SerializeField] private BoolVariable _controlPanelExpanded;

        #region Events

        public void MaximizePanel(GameObject gameObject)
        {
            _controlPanelExpanded.Value = true;
        }

        public void MinimizePanel(GameObject gameObject)
        {
            _controlPanelExpanded.Value = false;
        }

        /// <summary>
        /// The registered panel for this identity must be a ControlPanel, or the cast throws.
        /// </summary>
        public void HidePanel(GameObject gameObject)
        {
            ((ControlPanel)FloatingPanel.Get(FloatingPanelIdentity.CONTROL_PANEL)).PanelVisibility = false;
        }

        #endregion

    }
}
