using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared
{
    /// <summary>
    /// A place a panel is hooked to; OverridePanel sets the panel it places.
    /// </summary>
    public interface IPanelHook
    {
        GameObject gameObject { get; }
        void OverridePanel(IPanel panel);
    }
}
