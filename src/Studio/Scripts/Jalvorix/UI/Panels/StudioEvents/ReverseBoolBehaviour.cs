/*
 * Inverts an incoming bool and forwards it, so true becomes false for listeners.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class ReverseBoolBehaviour : MonoBehaviour
    {
        [SerializeField] private UnityEventBool _onReverse;

        public void Reverse(bool value)
        {
            _onReverse.Invoke(!value);
        }
    }
}
