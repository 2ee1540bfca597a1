/*
 * A setup list row for one studio actor. It shows the actor's profile name, or the hub ID when the
 * actor has no profile, at start and again every late update so later profile changes appear. The
 * forward and visibility controls read and write flags directly on the actor, while selection and
 * colour come from the wrapped value and the actor's profile.
 */
using System;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionSetupEntry : DataViewEntry<SmartsuitStudioActorValuable>, IActorProvider, IControlForward, IControlVisibility, IHaveSelectable, IHaveColor
	{
		[Serializable]
		public struct _UI
		{
			public Text nameText;
		}

		public SmartsuitStudioActor Actor => Value.Actor;
		public _UI ui;
		public ISelectable Selectable => Value;

		protected override void OnEntryStart()
		{
			ui.nameText.text = Value.Actor.HasProfile ? Value.Actor.dimensions.ProfileName : Value.hubID;
		}

		protected override void LateUpdatePerformance()
		{
			ui.nameText.text = Value.Actor.HasProfile ? Value.Actor.dimensions.ProfileName : Value.hubID;
		}

		public void SetForward(bool value)
		{
			Value.Actor.forwardActor = value;
		}

		public bool GetForward()
		{
			return Value.Actor.forwardActor;
		}

		public void SetVisibility(bool value)
		{
			Value.Actor.actorDisplay = value;
		}

		public bool GetVisibility()
		{
			return Value.Actor.actorDisplay;
		}

		/// <summary>
		/// Read from the actor's dimensions, whether or not the actor has a profile.
		/// </summary>
		public Color MyColor => Value.Actor.dimensions.ProfileColor;
	}
}
