/*
 * Presents a Unity Toggle as an integer state, where on maps to 0 and off maps to 1. User changes
 * are forwarded through OnChange, and SilentState changes the toggle without raising that event.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Widgets
{
    [RequireComponent(typeof(Toggle))]
    [ExecuteInEditMode]
    public class StudioToggleSimple : MonoBehaviour, IInputIntState
    {
        public ToggleEvent OnChange;
        private Toggle _toggle;

        public Toggle Toggle
        {
            get
            {
                // Looked up lazily, so the properties work before Start and in edit mode.
                if (!_toggle)
                {
                    _toggle = this.GetComponentPerformance<Toggle>();
                }

                return _toggle;
            }
        }

        public int SilentState
        {
            set
            {
                // Detaching the listener while isOn changes keeps OnToggleChanged, and so
                // OnChange, from firing; it is then reattached.
                Toggle.onValueChanged.RemoveListener(OnToggleChanged);
                Toggle.isOn = value == 0;
                Toggle.onValueChanged.AddListener(OnToggleChanged);
            }
            get => !Toggle.isOn ? 1 : 0;
        }

        public ToggleEvent OnValueChangedEvent => OnChange;

        public int State
        {
            // Any non-zero value turns the toggle off; for example, 2 sets isOn to false, and
            // State then reads 1.
            set => Toggle.isOn = value == 0;
            get => !Toggle.isOn ? 1 : 0;
        }

        private void Start()
        {
            Toggle.onValueChanged.AddListener(OnToggleChanged);
        }

        private void OnToggleChanged(bool val)
        {
            // Sends the integer state rather than the toggle's bool.
            OnChange.Invoke(State);
        }
    }
}
