/*
 * On Expose, sends the SmartsuitStudioVersion.Version string to whatever listeners are wired to
 * _version.
 */
using NorreNix;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class StudioVersionExpose : MonoBehaviour
    {
        [SerializeField] private UnityEventString _version;

        public void Expose()
        {
            _version.Invoke(SmartsuitStudioVersion.Version);
        }
    }
}
