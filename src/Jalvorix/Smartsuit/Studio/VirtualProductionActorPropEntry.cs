/*
 * Copies the wrapped prop's world position and rotation onto this object's transform after each
 * filter update.
 */
using Jalvorix.Smartsuit.Studio.Filters;

namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionActorPropEntry : DataViewEntry<Prop>
	{
		public void AfterFilterUpdate(FilteredActor.FilterEventState state)
		{
			transform.position = Value.position;
			transform.rotation = Value.rotation;
		}
	}
}
