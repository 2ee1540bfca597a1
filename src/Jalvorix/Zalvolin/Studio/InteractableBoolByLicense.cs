/*
 * Reports a StudioGlobalState's Pass result through a bool UnityEvent, once in Start and then from
 * LateUpdate whenever the result changes.
 */
using NorreNix;
using Studio.Scripts.Definitions.Generics.Behaviours;
using UnityEngine;

namespace Jalvorix.Zalvolin.Studio
{
    public class InteractableBoolByLicense : MonoBehaviour
    {
        public StudioGlobalState state;
        [SerializeField]
        private UnityEventBool _onValue;
        
        /// <summary>
        /// Start does not set this, so a true result is sent in Start and sent again by the first
        /// LateUpdate.
        /// </summary>
        bool lastState = false;

        protected void Start()
        {
            _onValue?.Invoke(Pass());
        }

        public bool Pass()
        {
            return state.Pass();
        }

        private void LateUpdate()
        {
            var newState = Pass();
            if (lastState != newState)
            {
                lastState = newState;
                _onValue?.Invoke(newState);
            }
        }
    }
}
