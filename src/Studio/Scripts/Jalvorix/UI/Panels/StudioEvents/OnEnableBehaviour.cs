/*
 * Raises _onEnable every time the component becomes enabled, including the first time.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class OnEnableBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent _onEnable;

        private void OnEnable()
        {
            _onEnable.Invoke();
        }
    }
}
