/*
 * Routes a float to one of two events: _greaterOrEqual when it is at or above _value, _lower
 * otherwise. With _value 5, Compare(5) fires _greaterOrEqual and Compare(4.9) fires _lower.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class SimpleFloatCompareBehaviour : MonoBehaviour
    {
        [SerializeField] private UnityEvent _greaterOrEqual;
        [SerializeField] private UnityEvent _lower;
        [SerializeField] private float _value;

        public void Compare(float value)
        {
            if (value >= _value)
            {
                _greaterOrEqual.Invoke();
                return;
            }

            _lower.Invoke();
        }
    }
}
