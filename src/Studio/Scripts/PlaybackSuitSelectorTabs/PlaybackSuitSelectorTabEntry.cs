/*
 * Shows one actor value as a tab whose background marks the selected playback suit. SelectActor
 * stores Value in a shared memory setting, and the late-update hook compares that setting with
 * Value on each pass and recolors the tab.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.PlaybackSuitSelectorTabs
{
    public class PlaybackSuitSelectorTabEntry : global::Jalvorix.Smartsuit.Studio.DataViewEntry<SmartsuitStudioActorValuable>, IHaveSerializedProperty
    {
        [System.Serializable]
        public struct UI
        {
            public Image background;
            public Color normalBaseColor;
            public Color selectedBaseColor;
        }
        [SerializeField] private UI _ui;
        public object Property => this;
        public void SaveProperty()
        {

        }
        protected override void LateUpdatePerformance()
        {
            // Recomputed on each pass, so when another entry stores its value this entry loses its
            // highlight without being told.
            _ui.background.color = Selected ? _ui.selectedBaseColor : _ui.normalBaseColor;
        }
        public void SelectActor()
        {
            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_PLAYBACK_SUIT, Value);
        }
        /// <summary>
        /// Static object.Equals treats two nulls as equal, so an entry with a null Value shows as
        /// selected when the setting reads back null.
        /// </summary>
        public bool Selected => Equals(MemoryBehavior.GetMemorySetting<SmartsuitStudioActorValuable>(MemoryBehavior.StudioMemorySetting.SELECTED_PLAYBACK_SUIT), Value);

        GameObject IHaveSerializedProperty.gameObject => gameObject;
    }
}
