/*
 * Turns a BoolVariable into inspector events. The value, optionally inverted, goes first to a bool
 * event and then to either the true event or the false event. On enable it can fire once with the
 * current value, and then it subscribes to changes. It unsubscribes on disable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{

[System.Serializable]
public class BoolVariableEvent : UnityEvent<bool>
{
}

public class BoolVariableBehaviour : MonoBehaviour
{
    [SerializeField] 
    private BoolVariable _variable;
    [SerializeField]
    private bool _inverse;

	[Space(10), FormerlySerializedAs("OnChangeEvent"), SerializeField] 
	private BoolVariableEvent _onChangeEvent;
    [SerializeField]
    private UnityEvent _onTrue;
    [SerializeField]
    private UnityEvent _onFalse;
    [SerializeField]
    private bool _triggerOnEnable = true;
    
	private void OnEnable()
	{
        if (_triggerOnEnable)
        {
            // This fires before the subscription is added, so the initial value is delivered once
            // and not twice.
            TriggerOnChange(_variable.Value);
        }
        _variable.OnChange.AddListener(TriggerOnChange);
    }

    private void TriggerOnChange(bool value)
    {
        // Inverse applies to all three events: a true value with inverse set sends false and runs
        // _onFalse.
        var fixedValue = _inverse ? !value : value;
        _onChangeEvent.Invoke(fixedValue);
        if (fixedValue)
        {
            _onTrue.Invoke();
        }
        else
        {
            _onFalse.Invoke();
        }
    }

    private void OnDisable()
    {
        _variable.OnChange.RemoveListener(TriggerOnChange);
    }
}
}
