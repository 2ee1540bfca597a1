/*
 * A property event behaviour that forwards a LivePresetSettingsView value to a serialized
 * UnityEvent. It comes with a non-generic UnityEvent subclass, which Unity needs in order to
 * serialize and show that event in the inspector.
 */
using Studio.Scripts.Live.Preset;
using Studio.Scripts.Properties;
using Studio.Scripts.Properties.PropertyBehaviours;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Live.UI
{
    public class PropertyLiveSettingsViewEventBehaviour : PropertyEventGeneric<LivePresetSettingsView, UnityEventPresetSettingsView>
    {
        [SerializeField] private UnityEventPresetSettingsView _onValue;
        /// <summary>
        /// This property has no setter or initializer, so it keeps its default value.
        /// </summary>
        protected override PropertyType Conversion { get; }
        protected override void TriggerEvent(LivePresetSettingsView value)
        {
            _onValue.Invoke(value);
        }
    }

    [System.Serializable]
    public class UnityEventPresetSettingsView : UnityEvent<LivePresetSettingsView>
    {
    }
}
