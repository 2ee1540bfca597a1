using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public class PropFilterTest : Filter
	{
		[FilterParam(Title = "Hand", Options = new string[] { "Left", "Right", "Both" }, SupportsLive = true)]
		public int hand;

		[FilterParam(Title = "Prop", Options = new string[] { "None", "Stick" }, SupportsLive = true)]
		public int propType;

		public override bool IsPreprocessable => false;

		protected override void UpdateAlways()
		{
			switch (hand)
			{
			case 0:
				((SmartsuitStudioLinked<SmartsuitStudioActor>)base.FilteredActor).Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Left, (PropType)propType);
				((SmartsuitStudioLinked<SmartsuitStudioActor>)base.FilteredActor).Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Right, PropType.None);
				break;
			case 1:
				((SmartsuitStudioLinked<SmartsuitStudioActor>)base.FilteredActor).Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Left, PropType.None);
				((SmartsuitStudioLinked<SmartsuitStudioActor>)base.FilteredActor).Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Right, (PropType)propType);
				break;
			case 2:
				((SmartsuitStudioLinked<SmartsuitStudioActor>)base.FilteredActor).Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Left, (PropType)propType);
				((SmartsuitStudioLinked<SmartsuitStudioActor>)base.FilteredActor).Actor.GetComponentInChildrenPerformance<IPropActivator>().SetProp(PropSocket.Right, (PropType)propType);
				break;
			}
		}
	}
}
