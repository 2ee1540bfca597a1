/*
 * Generic base that binds an InputField to a VariableReference. While the field is unfocused, it
 * shows the value's ToString each frame. When editing ends, it writes back the subclass's
 * FromString result. Start disables the component if the reference or its variable is missing.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public abstract class VariableReferenceInputBehaviour<T, H> : MonoBehaviour where H : Variable<T>
{
    private InputField _inputField;

    protected abstract VariableReference<T, H> VariableReference { get; }

    protected abstract T FromString(string value);

    void Start()
	{
		if (VariableReference == null || VariableReference.variable == null)
		{
			Debug.LogError("Missing variable and/or interactionDisabled reference");
			enabled = false;
			return;
		}

		// Turns off constant mode, so edits reach the shared variable.
		VariableReference.useConstant = false;

		_inputField = this.GetComponentPerformance<InputField>();
		_inputField.onEndEdit.RemoveAllListeners();
		_inputField.onEndEdit.AddListener(OnInputFieldEndEdit);
	}

	void Update()
	{
		if (!_inputField.isFocused)
		{
			_inputField.text = VariableReference.Value.ToString();
		}
	}

	void OnInputFieldEndEdit(string value)
	{
		// Text that FromString cannot convert is discarded. The next unfocused Update puts the
		// stored value back in the field.
		try
		{
			VariableReference.Value = FromString(value);
		}
		catch
		{

		}
	}

	void OnDestroy()
	{
		// _inputField stays null if Start returned early, so the check skips removing the
		// listener.
		if (_inputField)
		{
			_inputField.onEndEdit.RemoveListener(OnInputFieldEndEdit);
		}
	}

}
