/*
 * Raises _onChangeEvent with the target value once each time the float variable becomes exactly
 * equal to targetValue, checked every LateUpdate. _executed stops repeats while the value stays
 * equal and is cleared as soon as it differs; with target 1, values 0, 1, 1, 0.5, 1 fire on the
 * second and fifth frames.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.Serialization;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class FloatVariableStateBehaviour : MonoBehaviour
    {
        [SerializeField]
        private FloatVariable _variable;

        [SerializeField]
        private float targetValue;

        [Space(10)]
        [FormerlySerializedAs("OnChangeEvent")]
        [SerializeField]
        private FloatVariableEvent _onChangeEvent;

        private bool _executed;

        private void LateUpdate()
        {
            if (targetValue == _variable.Value)
            {
                if (!_executed)
                {
                    _executed = true;
                    _onChangeEvent.Invoke(targetValue);
                }
            }
            else
                _executed = false;
        }
    }
}
