/*
 * Raises one of three inspector events at Start, depending on whether the operating system family
 * is macOS, Windows or Linux.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class OperatingSystemBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent _osx, _win, _linux;

        /// <summary>
        /// Runs once; any family other than the three listed raises nothing.
        /// </summary>
        private void Start()
        {
            // Invoke the event matching the current operating system.
            switch (SystemInfo.operatingSystemFamily)
            {
                case OperatingSystemFamily.MacOSX:
                    _osx.Invoke();
                    break;
                case OperatingSystemFamily.Windows:
                    _win.Invoke();
                    break;
                case OperatingSystemFamily.Linux:
                    _linux.Invoke();
                    break;
            }
        }
    }
}
