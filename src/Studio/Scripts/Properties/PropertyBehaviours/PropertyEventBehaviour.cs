/*
 * Polls the property's string value each LateUpdate and compares it with _triggerValue. It fires
 * _onMatch when the value starts matching and _onMissMatch when it stops. The two flags make each
 * event fire once per transition rather than every frame, and OnEnable clears them so the current
 * state is announced again after re-enabling.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyBehaviours
{
    public class PropertyEventBehaviour : GenericPropertyBehaviour
    {
        [SerializeField] string _triggerValue;

        [SerializeField] UnityEvent _onMatch;
        [SerializeField] UnityEvent _onMissMatch;

        private bool _firedOnceMatch = false;
        private bool _firedOnceMissMatch = false;

        private void OnEnable()
        {
            _firedOnceMatch = false;
            _firedOnceMissMatch = false;
        }

        private void LateUpdate()
        {
            var value = GetProperty();

            if (!_firedOnceMatch && value == _triggerValue)
            {
                _onMatch.Invoke();
                _firedOnceMatch = true;
                _firedOnceMissMatch = false;
            }
            // This test and the match test exclude each other, so at most one event fires per
            // frame.
            if (!_firedOnceMissMatch && value != _triggerValue)
            {
                _onMissMatch.Invoke();
                _firedOnceMatch = false;
                _firedOnceMissMatch = true;
            }
        }

        protected override string GetStringValue()
        {
            return "";
        }
    }
}
