/*
 * Each LateUpdate, shows or hides every listed object according to whether the identified floating
 * panel is currently visible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class ObjectVisibilityByFloatingPanelVisibility : MonoBehaviour
    {
        public FloatingPanelIdentity identity;
        public bool visibleIfOpen;

        [Space(20)]
        public List<GameObject> objects;

        private void LateUpdate()
        {
            var fp = FloatingPanel.Get(this.identity);

            foreach (var obj in this.objects)
            {
                // Active exactly when visibleIfOpen matches the panel's visibility; e.g.
                // visibleIfOpen false with the panel closed gives true.
                obj.SetActive(this.visibleIfOpen && fp.PanelVisibility || !this.visibleIfOpen && !fp.PanelVisibility);
            }
        }
    }
}
