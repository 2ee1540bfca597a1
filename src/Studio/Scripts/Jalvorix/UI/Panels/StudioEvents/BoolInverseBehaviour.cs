/*
 * Receives a bool and raises its event with the opposite value.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class BoolInverseBehaviour : MonoBehaviour
{
    [SerializeField]
    private UnityEventBool _onInverse;

    public void Inverse(bool value)
    {
        _onInverse.Invoke(!value);
    }
}
}
