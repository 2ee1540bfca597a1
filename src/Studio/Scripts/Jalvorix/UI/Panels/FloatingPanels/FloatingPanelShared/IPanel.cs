using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared
{
    /// <summary>
    /// A panel that can be shown and hidden.
    /// </summary>
    public interface IPanel
    {
        GameObject gameObject { get; }
        bool PanelVisibility { get; set; }
    }
}
