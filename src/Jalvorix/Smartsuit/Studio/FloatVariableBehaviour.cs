/*
 * Relays a FloatVariable to a float event. On enable it sends the current value at once, then
 * forwards every change until the component is disabled.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{

[System.Serializable]
public class FloatVariableEvent : UnityEngine.Events.UnityEvent<float>
{

}

public class FloatVariableBehaviour : MonoBehaviour
{
	[SerializeField] private FloatVariable _variable;

	[Space(10), FormerlySerializedAs("OnChangeEvent"), SerializeField] 
	private FloatVariableEvent _onChangeEvent;

	private bool _executedOnce;

	private void OnEnable()
	{
		_executedOnce = false;
		_executedOnce = true;
		TriggerOnChange(_variable.Value);
		_variable.OnChange.AddListener(TriggerOnChange);
	}

	private void TriggerOnChange(float value)
	{
		_onChangeEvent.Invoke(value);
	}

	private void OnDisable()
	{
		// The null-conditional skips the removal when OnChange is null instead of throwing.
		_variable.OnChange?.RemoveListener(TriggerOnChange);
	}
}
}
