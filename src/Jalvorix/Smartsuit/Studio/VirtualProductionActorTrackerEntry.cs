/*
 * Mirrors the wrapped tracker's position and rotation onto this object's transform whenever a
 * filter update finishes; the filter state argument is not read.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using static SSRInfo;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionActorTrackerEntry : DataViewEntry<VRTrackerHierarchy>
	{
		public void AfterFilterUpdate(FilteredActor.FilterEventState state)
		{
			transform.position = Value.position;
			transform.rotation = Value.rotation;
		}
	}
}
