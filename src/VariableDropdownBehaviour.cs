/*
 * Fills a StudioDropdown with display names from DropdownEntries and binds it to a VariableEnum.
 * While the dropdown is unfocused, the selection follows the variable each frame. A user choice is
 * mapped to an enum index and written back only while the dropdown is interactable.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(StudioDropdown))]
public class VariableDropdownBehaviour : MonoBehaviour
{
	public DropdownEntries entries;
	public VariableEnum variable;


	private StudioDropdown dropdown;

	void Start()
	{
		if (!variable)
		{
			Debug.LogError($"Missing variable reference {name}");
			enabled = false;
			return;
		}
        
		dropdown = this.GetComponentPerformance<StudioDropdown>();
        
		dropdown.ClearOptions();

		List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
		
		// Option i shows entry i's display text, so dropdown indices line up with entry indices.
		for (int i = 0; i < entries.Count(); i++)
		{
			options.Add(new Dropdown.OptionData(entries.GetEntryDisplay(i)));
		}
		
		dropdown.AddOptions(options);
		
		dropdown.onValueChanged.RemoveAllListeners();
		dropdown.onValueChanged.AddListener(OnDropdownValueChanged);
	}

	void Update()
	{
		if (!dropdown.isFocused)
		{
			// The variable's value is mapped to an entry index, the reverse of the mapping used in
			// OnDropdownValueChanged.
			dropdown.value = entries.GetEntryIndex(variable.GetValue());
		}
	}

	void OnDropdownValueChanged(int index)
	{
		if (dropdown.interactable)
		{
			variable.SetValue(entries.GetEnumIndex(index));
		}
	}

	void OnDestroy()
	{
		// dropdown stays null if Start returned early, hence the null-conditional.
		dropdown?.onValueChanged.RemoveListener(OnDropdownValueChanged);
	}
}
