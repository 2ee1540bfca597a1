/*
 * Relays Unity lifecycle callbacks to inspector events. OnEnable and OnDisable fire on every
 * toggle, Start fires once, and OnApplicationQuit fires when the application exits.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class UnityObjectBehaviour : MonoBehaviour
    {
        [SerializeField] private UnityEvent _enableEvent;
        [SerializeField] private UnityEvent _disableEvent;
        [SerializeField] private UnityEvent _startEvent;
        [SerializeField] private UnityEvent _applicationQuitEvent;


        private void Start()
        {
            _startEvent.Invoke();
        }

        /// <summary>
        /// On first activation Unity runs OnEnable before Start, so _enableEvent fires before
        /// _startEvent.
        /// </summary>
        private void OnEnable()
        {
            _enableEvent.Invoke();
        }

        private void OnDisable()
        {
            _disableEvent.Invoke();
        }

        private void OnApplicationQuit()
        {
            _applicationQuitEvent.Invoke();
        }
    }
}
