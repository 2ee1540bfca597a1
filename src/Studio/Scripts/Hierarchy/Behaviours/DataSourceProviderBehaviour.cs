/*
 * Raises one of two UnityEvents according to whether the serialized InstancerBase list is empty.
 * OnEnable fires the event for the current state. After that, LateUpdate fires only when the count
 * crosses zero, so frames where emptiness is unchanged fire nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Hierarchy.Behaviours {
    public class DataSourceProviderBehaviour : MonoBehaviour {
        [SerializeField]
        private UnityEvent _onEmpty;
        [SerializeField]
        private UnityEvent _onNotEmpty;

        [SerializeField]
        private InstancerBase _list;
        
        private int _previousCount = -1;
        
        private void OnEnable() {
            _previousCount = _list.Count;
            FireEvent();
        }
        
        private void LateUpdate() {
            // Only crossings of zero matter: a change from 3 to 5 items leaves _previousCount at
            // 3, which still records non-empty.
            if (_previousCount != 0 && _list.Count == 0) {
                _previousCount = _list.Count;
                FireEvent();
                return;
            }

            if (_previousCount == 0 && _list.Count != 0) {
                _previousCount = _list.Count;
                FireEvent();
            }
        }

        private void FireEvent() {
            if (_list.Count == 0) {
                _onEmpty.Invoke();
            }
            else {
                _onNotEmpty.Invoke();
            }
        }
    }
}
