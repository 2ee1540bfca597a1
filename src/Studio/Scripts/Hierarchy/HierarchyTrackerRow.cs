/*
 * Shows a tracker in the hierarchy with one fixed icon and no extra controls.
 */
using System;
using static SSRInfo;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchyTrackerRow : HierarchyRow<VRTrackerHierarchy>
    {
        [Serializable]
        public struct UI
        {
            public Sprite icon;
        }

        public UI _ui;

        public override Sprite GetSprite()
        {
            return _ui.icon;
        }
    }
}
