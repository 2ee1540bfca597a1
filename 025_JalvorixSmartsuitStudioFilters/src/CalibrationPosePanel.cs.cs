using Studio.Scripts.Components.PropertyNodes;
using Studio.Scripts.Definitions;
using Studio.Scripts.Importing;
using Studio.Scripts.ScriptableDictionaries;
using Studio.Scripts.UI;
using Studio.Scripts.UI.Panels;
using Studio.Scripts.UI.Recycler.DataSources;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    /// <summary>
    /// Floating panel for picking calibration poses.
    /// </summary>
    public class CalibrationPosesPickPanel : FloatingPanel
    {
        /// <summary>
        /// Fixed identity, so this panel always registers under the CalibrationPoses slot.
        /// </summary>
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.CALIBRATION_POSES_PICK_PANEL;
    }
}
