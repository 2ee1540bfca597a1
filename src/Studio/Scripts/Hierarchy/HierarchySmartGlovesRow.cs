/*
 * Shows one smart glove in the hierarchy, exposes it through ISmartGlovesProvider, and shows its
 * kill control only while the glove is live.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Valuables;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchySmartGlovesRow : HierarchyRow<global::Jalvorix.Smartsuit.Studio.SmartGloves>, ISmartGlovesProvider
    {
        [Serializable]
        public struct UI
        {
            public Sprite IconLeftHand;
            public Sprite IconRightHand;

            public GameObject killGlovesObject;
        }

        public UI _ui;

        protected void LateUpdate()
        {
            // Runs the base class's LateUpdate before the glove-specific update.
            base.LateUpdate();
            _ui.killGlovesObject.SetActive(Value.IsLive);
        }

        public override Sprite GetSprite()
        {
            // A glove whose Right flag is false gets the left-hand icon.
            if (!Value.Right)
                return _ui.IconLeftHand;
            return _ui.IconRightHand;
        }

        public global::Jalvorix.Smartsuit.Studio.SmartGloves Gloves => Value;
    }
}
