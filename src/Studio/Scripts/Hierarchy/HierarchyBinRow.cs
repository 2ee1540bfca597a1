/*
 * Shows a Bin row and exposes its body model for editing. Every frame it refreshes the Bin's dummy
 * body and the row's buttons.
 */
using System;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchyBinRow : HierarchyRow<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin>, IHaveBodyModel
    {
        [Serializable]
        public struct UI
        {
            public Sprite icon;
            public Button _removeButton;
            public GameObject _warningIcon;
        }

        public UI _ui;

        public override Sprite GetSprite()
        {
            return _ui.icon;
        }

        public void OpenEditor()
        {
            // Opens the body dimensions panel on this Bin's model at the edit menu index.
            BodyDimensionsPanel.I.ShowPanel(Value.Model, true, false, MenuIndex.IndexEdit);
        }

        void LateUpdate()
        {
            Value.CheckUpdateSmartGlovesDummyBody();
            // A Bin can be removed only while it has no children.
            _ui._removeButton.interactable = Value.Children.Count == 0;
            // A null BinSuit counts as no warning, and the icon shows only while the row is
            // collapsed.
            _ui._warningIcon.SetActive(Value.IsLive && (Value.BinSuit?.Actor.HasWarning ?? false) && !row.Expanded);
        }
        public BodyModel Profile => Value.Model;
    }
}
