/*
 * Raises an event when a key is pressed twice within 0.2 s of real time, optionally only while a
 * hold key is down. Input is ignored while KeyState.KeyEdit is set.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class DoubleKeyBehaviour : MonoBehaviour
{
    private float previousTime = -1;
    private const float _threshold = 0.2f;
    public bool requireHoldKey;
    public KeyCode holdKey;
    public KeyCode key;

    [SerializeField]
    private UnityEvent _onDoubleClick;

    private void LateUpdate()
    {
        if (global::Jalvorix.KeyState.KeyEdit)
            return;

        if (Input.GetKeyDown(key) && HoldKeySatisfied())
        {
            if (Time.realtimeSinceStartup - previousTime < _threshold)
            {
                _onDoubleClick.Invoke();
                // The reset to -1 makes a third press begin a new pair instead of counting as
                // another double press.
                previousTime = -1;
            }
            else
            {
                previousTime = Time.realtimeSinceStartup;
            }
        }
    }

    private bool HoldKeySatisfied()
    {
        // && binds before ||, so this passes when no hold key is required, or when it is required
        // and held.
        return requireHoldKey && Input.GetKey(holdKey) || !requireHoldKey;
    }
}
}
