/*
 * Dropdown subclass that passes item creation to StudioDropdown unchanged. The nested
 * DataDropdownItem pairs a dropdown item with an IValuable value.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
	public class DropdownGeneric : StudioDropdown
	{
		protected class DataDropdownItem : UnityEngine.UI.Dropdown.DropdownItem
		{
			public IValuable value { get; set; }
		}

		protected override UnityEngine.UI.Dropdown.DropdownItem CreateItem(UnityEngine.UI.Dropdown.DropdownItem itemTemplate)
		{
			return base.CreateItem(itemTemplate);
		}

		void Start()
		{
		}

		void Update()
		{
		}
	}
}
