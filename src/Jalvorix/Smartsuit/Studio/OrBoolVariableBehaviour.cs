/*
 * Combines several BoolVariables with a logical OR and feeds the result, optionally inverted, into
 * a bool event and then into a true or false event. A change to any listed variable recomputes the
 * OR over the whole array, and the result is also sent once on enable. A listener is added for
 * each array entry on enable and removed on disable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using System;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
[System.Serializable]
public class OrBoolVariableEvent : UnityEngine.Events.UnityEvent
{

}

public class OrBoolVariableBehaviour : MonoBehaviour
{
    [SerializeField]
    private bool _inverse;

    [Serializable]
    public struct VariableState
    {
        public BoolVariable variable;
        public bool Pass()
        {
            return variable.Value;
        }
    }

    /// <summary>
    /// An empty array yields false, or true when inverse is set.
    /// </summary>
    public VariableState[] variablesState;

	[Space(10), FormerlySerializedAs("OnChangeEvent"), SerializeField] 
	private BoolVariableEvent _onChangeEvent;
    [SerializeField]
    private UnityEvent _onTrue;
    [SerializeField]
    private UnityEvent _onFalse;

    private void OnEnable()
    {
        UpdateState(true);
        foreach (var state in variablesState)
        {
            state.variable.OnChange.AddListener(UpdateState);
        }
    }

    /// <summary>
    /// The incoming bool is ignored: every change re-reads all variables and fires even if the OR
    /// result is unchanged. For example, with A false and B true, A turning true still fires true
    /// again.
    /// </summary>
    private void UpdateState(bool b)
    {
        TriggerOnChange(variablesState.Any(x => x.Pass()));
    }

    private void TriggerOnChange(bool value)
    {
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
        foreach (var state in variablesState)
        {
            state.variable.OnChange.RemoveListener(UpdateState);
        }
    }
}
}
