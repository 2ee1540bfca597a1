/*
 * Compares an incoming int with _triggerValue and raises _onMatch when they are equal, otherwise
 * _onMissMatch, so each call raises exactly one of them.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class IntStateBehaviour : MonoBehaviour
    {
        [SerializeField]
        private int _triggerValue;

        public UnityEvent _onMatch, _onMissMatch;

        public void Evaluate(int value)
        {
            if (value == _triggerValue)
                _onMatch.Invoke();
            else
                _onMissMatch.Invoke();
        }
    }
}
