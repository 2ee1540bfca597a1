/*
 * A setup list row for one prop. It shows the prop's name, picks a type icon and tint from the
 * profile's prop type each late update, and routes the forward and visibility toggles into the
 * prop's VisibilityState. Changes reach the prop store only for live props.
 */
using System;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionSetupPropEntry : DataViewEntry<Prop>, IPropProvider, IControlForward, IControlVisibility, IHaveSelectable, IHaveSerializedProperty, IHaveColor
	{
		[Serializable]
		public struct SpriteDef
		{
			public Sprite sprite;
			public Color color;
		}

		[Serializable]
		public struct Sprites
		{
			public SpriteDef typeCube;
			public SpriteDef typeCamera;
			public SpriteDef typeStick;
		}

		[Serializable]
		public struct _UI
		{
			public Image typeIcon;
			public Text nameText;
		}

		public _UI ui;
		public Prop Prop => Value;
		public Sprites sprites;
		public ISelectable Selectable => Value;

		protected override void OnEntryStart()
		{
			ui.nameText.text = Value.name;
		}

		protected override void LateUpdatePerformance()
		{
			// Without a profile the icon keeps whatever sprite and colour it last had.
			if (Prop.profile == null) return;
			switch (Prop.profile.propType)
			{
				case VrPropType.CAMERA:
					ui.typeIcon.sprite = sprites.typeCamera.sprite;
					ui.typeIcon.color = sprites.typeCamera.color;
					break;
				case VrPropType.STICK:
					ui.typeIcon.sprite = sprites.typeStick.sprite;
					ui.typeIcon.color = sprites.typeStick.color;
					break;
				// NORMAL and any unlisted prop type both use the cube sprite.
				case VrPropType.NORMAL:
					ui.typeIcon.sprite = sprites.typeCube.sprite;
					ui.typeIcon.color = sprites.typeCube.color;
					break;
				default:
					ui.typeIcon.sprite = sprites.typeCube.sprite;
					ui.typeIcon.color = sprites.typeCube.color;
					break;
			}
		}

		public void SetForward(bool value)
		{
			// True maps to Forwarded and false to Invisible; SetVisibility applies the same
			// mapping.
			Value.VisibilityState = value ? VisibilityStates.Forwarded : VisibilityStates.Invisible;
			// Playback props change only in memory; only live props are written to the store.
			if (Value.IsLive)
				StoreWarehouse.Get<StoreProp>().Store(Value);
		}

		public bool GetForward()
		{
			// Both getters read the prop's forward flag, not VisibilityState.
			return Value.forward;
		}

		public void SetVisibility(bool value)
		{
			Value.VisibilityState = value ? VisibilityStates.Forwarded : VisibilityStates.Invisible;
			if (Value.IsLive)
				StoreWarehouse.Get<StoreProp>().Store(Value);
		}

		public bool GetVisibility()
		{
			return Value.forward;
		}

		public object Property => Value;

		/// <summary>
		/// Same rule as the toggles: only live props are stored.
		/// </summary>
		public void SaveProperty()
		{
			if (Value.IsLive)
				StoreWarehouse.Get<StoreProp>().Store(Value);
		}

		/// <summary>
		/// Requires a profile; a prop without one throws here.
		/// </summary>
		public Color MyColor => Value.profile.color;
	}
}
