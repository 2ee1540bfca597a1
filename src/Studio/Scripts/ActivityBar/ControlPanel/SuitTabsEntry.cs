/*
 * Shows one diagnostics profile as a tab. It takes its title and colour from whichever parts of
 * the profile are set, highlights itself when the parent selection holder has its profile
 * selected, and selects that profile when clicked. The selection holder is found once at start,
 * and later frames rely on it.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.ActivityBar.ControlPanel
{
    public class SuitTabsEntry : DataViewEntry<DiagnosticsProfile>, IHaveSerializedProperty, IHaveSelectable
    {
        #region Properties

        public object Property => this;
        GameObject IHaveSerializedProperty.gameObject => base.gameObject;
        public void SaveProperty() { }

        public ISelectable Selectable => Value;

        /// <summary>
        /// Checked in order bin, actor, left glove, right glove; a profile with both an actor and a
        /// left glove shows the actor's hub ID, and one with none of them shows "N/A".
        /// </summary>
        public string Title
        {
            get
            {
                if (Value.bin != null) return Value.bin.profileName;
                if (Value.actor != null) return Value.actor.hubID;
                if (Value.gloveLeft != null) return Value.gloveLeft.ElementName;
                if (Value.gloveRight != null) return Value.gloveRight.ElementName;
                return "N/A";
            }
        }

        /// <summary>
        /// The bin gives no colour here, so a profile with only a bin falls through to grey.
        /// </summary>
        public Color Color
        {
            get
            {
                // The null-conditional chain lets an actor without an Actor or dimensions fall
                // through to the glove checks.
                if (Value.actor?.Actor?.dimensions != null) return Value.actor.Actor.dimensions.ProfileColor;
                if (Value.gloveLeft != null) return Value.gloveLeft.ElementColor;
                if (Value.gloveRight != null) return Value.gloveRight.ElementColor;
                return Color.gray;
            }
        }

        #endregion

        [SerializeField] private UI _ui;

        #region DataViewEntry

        /// <summary>
        /// Runs before any frame update uses the holder; without a parent holder the later
        /// per-frame reads fail.
        /// </summary>
        protected override void OnEntryStart()
        {
            haveSelectable = this.GetComponentInParentPerformance<IHaveSelection<DiagnosticsProfile>>();
        }

        /// <summary>
        /// Compares the selection with the entry's value using ==, which decides which colour the
        /// background gets every frame.
        /// </summary>
        protected override void LateUpdatePerformance()
        {
            _ui.background.color = haveSelectable.Selection == Value ? _ui.selectedBaseColor : _ui.normalBaseColor;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Replaces the shared selection, so other tabs lose their highlight on their next late
        /// update.
        /// </summary>
        public void Select()
        {
            haveSelectable.Selection = Value;
        }

        #endregion

        private IHaveSelection<DiagnosticsProfile> haveSelectable;

        [System.Serializable]
        public struct UI
        {
            public Image background;
            public Color normalBaseColor;
            public Color selectedBaseColor;
        }
    }
}
