/*
 * Maps an int to the UnityEvent stored under that key and invokes it. A missing key or a null
 * catalog falls back to _fallbackEvent if one is set; otherwise nothing happens. The Odin
 * SerializedMonoBehaviour base is what lets the dictionary be serialized.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class IntToEventBehaviour : SerializedMonoBehaviour
    {
        [SerializeField]
        private Dictionary<int, UnityEvent> _eventCatalog = new Dictionary<int, UnityEvent>();

        [SerializeField]
        private UnityEvent _fallbackEvent;

        public void Trigger(int state)
        {
            if (_eventCatalog != null &&
                _eventCatalog.TryGetValue(state, out var action))
                action.Invoke();
            else if (_fallbackEvent != null) _fallbackEvent.Invoke();
        }
    }
}
