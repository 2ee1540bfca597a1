/*
 * Mirrors StudioGlobalState.Pass into the _turnOn or _turnOff events. It checks in Start and on
 * every LateUpdate, but fires only when the result changes, or on the first check after each
 * enable.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class StateBehaviour : MonoBehaviour
    {
        [SerializeField] private StudioGlobalState _state;
        [SerializeField] private UnityEvent _turnOn;
        [SerializeField] private UnityEvent _turnOff;
        private bool _isFirstTime = true;
        private bool _previousPass;

        private void OnEnable()
        {
            // Reset here so that re-enabling always fires one event, even if Pass did not change
            // while the object was disabled.
            _isFirstTime = true;
        }

        private void Start()
        {
            Evaluate();
        }

        private void LateUpdate()
        {
            Evaluate();
        }

        public void Evaluate()
        {
            bool currentPass = _state.Pass();
            if ((_previousPass == currentPass) && !_isFirstTime)
            {
                return;
            }
            _previousPass = currentPass;

            _isFirstTime = false;
            // Pass is read a second time here, and this second result picks the event.
            if (_state.Pass())
            {
                _turnOn.Invoke();
                return;
            }

            _turnOff.Invoke();
        }
    }
}
