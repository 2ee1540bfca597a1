/*
 * Raises _isInternalBuild once at Start, always with false.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class InternalBehaviour : MonoBehaviour
    {
        [SerializeField]
        private UnityEventBool _isInternalBuild;

        private void Start()
        {
            _isInternalBuild.Invoke(false);
        }
    }
}
