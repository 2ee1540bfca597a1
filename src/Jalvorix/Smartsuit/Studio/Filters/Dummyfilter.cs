/*
 * A filter that does no processing of its own and only reports that it has a gizmo.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public class Dummyfilter : Filter
	{
		public override bool HasGizmo
		{
			get
			{
				return true;
			}
		}

		public Dummyfilter()
		{
		}
	}
}
