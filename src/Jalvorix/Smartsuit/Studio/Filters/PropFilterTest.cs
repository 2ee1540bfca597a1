/*
 * On every update, gives the chosen prop to the actor's left socket, right socket or both,
 * depending on the hand option. When a single hand is chosen, the other socket is set to None.
 * IsPreprocessable is false, so the filter only acts through UpdateAlways.
 */
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public class PropFilterTest : Filter
	{
		/// <summary>
		/// The option index drives the switch in UpdateAlways: 0 is left only, 1 is right only, 2
		/// is both. Any other value leaves both sockets as they are.
		/// </summary>
		[FilterParam(Title = "Hand", Options = new string[] { "Left", "Right", "Both" }, SupportsLive = true)]
		public int hand;

		/// <summary>
		/// The index is cast straight to PropType, so the order of these options has to match that
		/// enum's values.
		/// </summary>
		[FilterParam(Title = "Prop", Options = new string[] { "None", "Stick" }, SupportsLive = true)]
		public int propType;

		public override bool IsPreprocessable => false;

		protected override void UpdateAlways()
		{
			switch (hand)
			{
			case 0:
				base.FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Left, (PropType)propType);
				base.FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Right, PropType.None);
				break;
			case 1:
				base.FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Left, PropType.None);
				base.FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Right, (PropType)propType);
				break;
			case 2:
				base.FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Left, (PropType)propType);
				base.FilteredActor.Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Right, (PropType)propType);
				break;
			}
		}
	}
}
