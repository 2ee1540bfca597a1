/*
 * Panel contract: settable visibility, a fixed identity and the RectTransform used to place the
 * panel.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public interface IStudioPanel
    {
        public bool PanelVisibility { get; set; }
        public FloatingPanelIdentity Identity { get; }
        public RectTransform PanelTransform { get; }
    }
}
