using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    /// <summary>
    /// Has events for three platforms.
    /// </summary>
    public class OperatingSystemBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent _osx, _win, _linux;

        private void Start()
        {
            // Only _osx is invoked.
            _osx.Invoke();
        }
    }
}
