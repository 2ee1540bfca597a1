/*
 * Integer state exposed as both State and SilentState, with a ToggleEvent for value changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public interface IInputIntState
    {
        public int SilentState { get; set; }

        public ToggleEvent OnValueChangedEvent { get; }

        public int State { get; set; }
    }
}
