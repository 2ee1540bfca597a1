/*
 * A floating panel for picking calibration poses, recognized through its fixed panel identity
 * value.
 */
using Studio.Scripts.Definitions;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public class CalibrationPosesPickPanel : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.CALIBRATION_POSES_PICK_PANEL;
    }
}
