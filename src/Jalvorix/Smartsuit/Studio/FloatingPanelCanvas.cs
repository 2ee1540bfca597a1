/*
 * Keeps the scene's list of reorderable floating panels and raises one to the front on request. It
 * does this by making the panel the last sibling and passing it to the UIScaler found at Start.
 * Panels register from their own Start and LateUpdate and unregister in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;

#nullable enable
// ReSharper disable CheckNamespace
namespace Jalvorix.Smartsuit.Studio
{
    public class FloatingPanelCanvas : MonoBehaviour
    {
        private readonly List<FloatingPanel> _panels = new List<FloatingPanel>();
        
        private UIScaler uIScaler;

        private void Start()
        {
            uIScaler = FindObjectOfType<UIScaler>();
        }

        public void RegisterPanel(FloatingPanel panel)
        {
            // Non-reorderable panels are never listed, so IsRegistered stays false for them.
            if (!panel.ReOrderAble)
            {
                return;
            }

            if (!_panels.Contains(panel))
                _panels.Add(panel);
        }

        public void UnregisterPanel(FloatingPanel panel)
        {
            if (_panels.Contains(panel))
                _panels.Remove(panel);
        }

        public void BringToTop(FloatingPanel panel)
        {
            if (!panel.ReOrderAble)
                return;

            // A panel raised before it has registered is added here first.
            if (!_panels.Contains(panel))
                RegisterPanel(panel);

            // The last sibling draws after its siblings, so it appears on top of them.
            panel.PanelTransform.SetAsLastSibling();
            
            uIScaler.BringToFront(panel.transform);
        }

        public bool IsRegistered(FloatingPanel panel)
        {
            return _panels.Contains(panel);
        }
    }
}
