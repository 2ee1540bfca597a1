/*
 * Routes a bool to one of two parameterless events: true runs the true event, and false runs the
 * false event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class BoolSplitBehaviour : MonoBehaviour
{
    [SerializeField]
    private UnityEvent _onTrue;
    [SerializeField]
    private UnityEvent _onFalse;

    public void Split(bool value)
    {
        if (value)
        {
            _onTrue.Invoke();
        }
        else
        {
            _onFalse.Invoke();
        }
    }
}
}
