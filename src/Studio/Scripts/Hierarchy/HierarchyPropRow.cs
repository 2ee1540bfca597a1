/*
 * Shows a prop in the hierarchy and picks its icon from the prop's type. Among these rows it is
 * the one whose name can be edited. Live props show kill and settings buttons, and they are
 * written to the prop store when the row saves.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    using Prop = global::Jalvorix.Smartsuit.Studio.Prop;
    public class HierarchyPropRow : HierarchyRow<Prop>, IPropProvider
    {
        [Serializable]
        public struct UI
        {
            public Sprite icon;
            public Sprite stickIcon;
            public Sprite cameraIcon;

            public GameObject killPropButton;
            public GameObject openSettingsButton;
        }

        public UI _ui;

        public override Sprite GetSprite()
        {
            // With no profile the switch gets null and falls to the default icon, the same as
            // NORMAL.
            switch (Value.profile?.propType)
            {
                case VrPropType.STICK:
                    return _ui.stickIcon;
                case VrPropType.CAMERA:
                    return _ui.cameraIcon;
                case VrPropType.NORMAL:
                default:
                    return _ui.icon;
            }
        }

        void LateUpdate()
        {
            _ui.killPropButton.SetActive(Value.IsLive);
            _ui.openSettingsButton.SetActive(Value.IsLive);
        }

        public Prop Prop => Value;
        
        public override void SaveProperty()
        {
            // Props that are not live are not stored.
            if (Value.IsLive)
            {
                StoreWarehouse.Get<StoreProp>().Store(Value);
            }
        }

        public override void SetElementName(string value)
        {
            Value.name = value;
        }

        public override bool CanEditName()
        {
            return true;
        }
    }
}
