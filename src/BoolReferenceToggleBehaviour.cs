/*
 * Binds a Toggle to a BoolReference. Each frame the toggle shows the reference's value and is
 * non-interactable while interactionDisabled is true. User clicks are written back only while
 * interaction is enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(Toggle))]
public class BoolReferenceToggleBehaviour : MonoBehaviour
{
	public BoolReference boolReference;
	public BoolVariable interactionDisabled;


	Toggle toggle;

	void Start()
	{
		if (boolReference == null || boolReference.variable == null || interactionDisabled == null)
		{
			Debug.LogError("Missing variable and/or interactionDisabled reference");
			enabled = false;
			return;
		}


		// Turns off the reference's constant mode, so reads and writes go through its variable.
		boolReference.useConstant = false;

		toggle = this.GetComponentPerformance<Toggle>();
		// Clears listeners added elsewhere, so only this handler reacts.
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener(OnToggleValueChanged);
	}

	void Update()
	{
		toggle.interactable = !interactionDisabled.Value;
		toggle.isOn = boolReference.Value;
	}

	void OnToggleValueChanged(bool value)
	{
		if (!interactionDisabled.Value)
		{
			boolReference.Value = value;
		}
	}

	void OnDestroy()
	{
		toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
	}
}
