/*
 * Makes a dropdown item's button select that item, and optionally close the dropdown afterwards.
 */
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
	public class DropdownItemButton : DropdownItemExtension
	{
		public Button button;

		public bool hideDropdown;

		protected override void ItemStart()
		{
			button.onClick.AddListener(OnClick);
		}

		void OnClick()
		{
			int index = GetIndex();
			// Assigning the current value does not raise onValueChanged, so reselecting the same
			// item invokes it directly to let listeners react.
			if (Dropdown.value == index)
			{
				Dropdown.onValueChanged.Invoke(GetIndex());
			}
			else
			{
				Dropdown.value = index;
			}

			if (hideDropdown)
			{
				Dropdown.Hide();
			}
		}
	}
}
