/*
 * A list row for one prop profile. Each late update it shows the profile's name and marks itself
 * selected when the nearest ancestor IPropProvider holds a prop whose profile has the same uuid.
 * ApplyProfileToProp copies this profile onto that same prop and stores the prop.
 */
using System;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionPropProfileSelectEntry : DataViewEntry<PropProfile>, IPropProfileProvider
	{
		[Serializable]
		public struct _Colors
		{
			public Color deselectedTextColor;
			public Color selectedTextColor;
		}

		[Serializable]
		public struct _UI
		{
			public Text title;
			public Image checkmark;
		}

		[SerializeField]
		private _UI ui;

		[SerializeField]
		private _Colors colors;
		public PropProfile PropProfile => Value;

		protected override void LateUpdatePerformance()
		{
			ui.title.text = PropProfile.name;
			ui.title.color = IsSelected() ? colors.selectedTextColor : colors.deselectedTextColor;
			ui.checkmark.gameObject.SetActive(IsSelected());
		}

		private bool IsSelected()
		{
			// The null-conditional chain means a missing provider, prop or profile ends up
			// comparing null with this profile's uuid instead of throwing.
			return gameObject.GetComponentInParentPerformance<IPropProvider>()?.Prop?.profile?.uuid == PropProfile.uuid;
		}

		public void ApplyProfileToProp()
		{
			// This lookup has no null guards, so it needs an IPropProvider ancestor that holds a
			// prop.
			Prop prop = gameObject.GetComponentInParentPerformance<IPropProvider>().Prop;
			// A prop without a profile gets a fresh clone; otherwise its existing profile object
			// is updated in place, so anything else holding that profile reference sees the new
			// values.
			if (prop.profile == null)
				prop.profile = PropProfile.Clone(true);
			else
				prop.profile.CopyFrom(PropProfile, true);

			// The prop is stored only after its profile has been set or copied, so the stored prop
			// carries the new profile values.
			StoreWarehouse.Get<StoreProp>().Store(prop);
		}
	}
}
