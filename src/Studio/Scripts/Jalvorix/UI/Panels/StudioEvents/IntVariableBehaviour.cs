/*
 * Mirrors an IntVariable into _onChangeEvent: the current value is sent on enable, later changes
 * are forwarded while enabled, and the forwarder is removed on disable. Removal works because
 * method-group delegates to the same Invoke on the same event compare equal.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class IntVariableBehaviour : MonoBehaviour
    {
        [SerializeField]
        private IntVariable _variable;

        [SerializeField]
        private UnityEventInt _onChangeEvent;

        private void OnEnable()
        {
            _variable.OnChange.AddListener(_onChangeEvent.Invoke);
            _onChangeEvent.Invoke(_variable.Value);
        }

        private void OnDisable()
        {
            _variable.OnChange.RemoveListener(_onChangeEvent.Invoke);
        }
    }
}
