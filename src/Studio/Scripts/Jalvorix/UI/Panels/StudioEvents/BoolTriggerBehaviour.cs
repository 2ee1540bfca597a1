/*
 * Forwards a received bool unchanged to its event, so other components can raise it.
 */
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class BoolTriggerBehaviour : MonoBehaviour
{
    public UnityEventBool _onTrigger;

    public void Trigger(bool value)
    {
        _onTrigger.Invoke(value);
    }
}
}
