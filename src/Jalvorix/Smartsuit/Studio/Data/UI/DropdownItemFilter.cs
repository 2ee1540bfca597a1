/*
 * Drives one filter entry in a dropdown. When forLive is true it works through LiveFiltersManager;
 * otherwise it works through the actor selected in Panel_FilterMaster. ItemStart sets the toggle
 * from the filter state, colours it, and hides entries the mode does not show. It also removes the
 * settings button when no field supports live use. Each LateUpdate re-syncs the toggle with the
 * backing state and reapplies interactability, so changes made elsewhere appear without events.
 */
using System;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Studio.UI;
using Studio.Scripts.Definitions.Performance;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
	public class DropdownItemFilter : DropdownItemExtension, IFilterProvider, ITooltipActor
	{
		public StudioToggle toggle;
		public GameObject settingsButton;

		public bool forLive = true;

		Selectable[] _selectables;

		protected override void ItemStart()
		{
			int index = GetIndex();
			// An index of -1 means the item has no filter, and every step below indexes filter
			// data, so setup stops here.
			if (index == -1)
			{
				return;
			}

			UpdateToggleState(index);

			toggle.backgroundOn = GetFilterColor(index);

			if (!IsItemVisible(index))
			{
				gameObject.SetActive(false);
			}
			
			// Cached once, so Selectables added to the item later are not locked or unlocked.
			_selectables = this.GetComponentsInChildrenPerformance<Selectable>();
			UpdateInteractability(index);

			if (forLive && settingsButton)
			{
				// Removes the settings button when none of the filter's fields supports live use,
				// leaving nothing to configure.
				if (LiveFiltersManager.I.GetDummy(index).Fields.Count((x) => x.attr.SupportsLive) == 0)
				{
					Destroy(settingsButton);
				}
			}
		}

		bool IsItemVisible(int index)
		{
			if (!forLive && !LiveFiltersManager.I.Satisfies8G(index))
			{
				return false;
			}

			// && binds tighter than ||. A live item needs live support and must not be hidden for
			// live. An offline item only must not be hidden, and any offline item failing
			// Satisfies8G was already rejected above.
			return forLive && LiveFiltersManager.I.DoesFilterSupportLive(index) && !LiveFiltersManager.I.IsHiddenLive(index) || !forLive && !LiveFiltersManager.I.IsHidden(index);
		}
		
		bool IsItemAlwaysOn(int index)
		{
			return forLive && !LiveFiltersManager.I.CanDisable(index);
		}
		
		bool IsItemLockedOnLive(int index)
		{
			return forLive && LiveFiltersManager.I.LockedOnLive(index);
		}

		Color GetFilterColor(int index)
		{
			return Sources.filters.Data[index].CreateFilter().GetCurveColor(0);
		}

		void UpdateToggleState(int index)
		{
			toggle.Toggle.isOn = GetValue(index);
		}

		bool GetValue(int index)
		{
			if (forLive)
			{
				return LiveFiltersManager.I.IsFilterEnabled(index);
			}
			return Panel_FilterMaster.SelectedActor.HasFilter(Sources.filters.Data[index].type);
		}

		bool NeedsUpdate(int index)
		{
			return GetValue(index) != toggle.Toggle.isOn;
		}

		void LateUpdate()
		{
			int index = GetIndex();
			if (index != -1 && NeedsUpdate(index))
			{
				UpdateToggleState(index);
			}
			
			UpdateInteractability(index);
		}

		void UpdateInteractability(int index)
		{
			// Always-on items disable every selectable except the one named settingsButton, so the
			// filter options stay reachable.
			if (IsItemAlwaysOn(index))
			{
				foreach (var sel in _selectables)
				{
					if (sel.name != "settingsButton")
					{
						sel.interactable = false;
					}
				}
			}

			// Runs after the always-on check and wins when both apply. A locked item can be
			// switched on but, once on, loses interactability, so it cannot be switched off here.
			if (IsItemLockedOnLive(index))
			{
				foreach (var sel in _selectables)
				{
					if (sel.name != "settingsButton")
					{
						sel.interactable = !toggle.Toggle.isOn;
					}
				}
			}
		}

		public void EnableFilter()
		{
			int index = GetIndex();
			if (index == -1)
			{
				return;
			}

			// Live mode changes the global live filter set. Otherwise the filter is added to the
			// selected actor only.
			if (forLive)
			{
				LiveFiltersManager.I.EnableFilter(index);
			}
			else
			{
				Panel_FilterMaster.AddFilter(Sources.filters.Data[index]);
			}
		}

		public void DisableFilter()
		{
			int index = GetIndex();
			if (index == -1)
			{
				return;
			}

			if (forLive)
			{
				LiveFiltersManager.I.DisableFilter(index);
			}
			else
			{
				Panel_FilterMaster.RemoveFilter(Sources.filters.Data[index].type);
			}
		}

		public void OpenFilterOptions()
		{
			Debug.Log("Opening options...");
		}

		/// <summary>
		/// Returns the live dummy filter whatever forLive is, or null for an item without a filter.
		/// </summary>
		public Filter GetFilter()
		{
			int index = GetIndex();
			if (index != -1)
			{
				return LiveFiltersManager.I.GetDummy(index);
			}

			return null;
		}

		public bool IsLive() { return forLive; }

		/// <summary>
		/// Returns an empty string when the item has no filter.
		/// </summary>
		public string GetTooltip()
		{
			int index = GetIndex();
			if (index != -1)
			{
				return Sources.filters.Data[index].Description;
			}

			return "";
		}
	}
}
