/*
 * LinkFilter adds nothing to RequireFilter, so reflection lookups for RequireFilter also return
 * LinkFilter instances.
 */
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class LinkFilter : RequireFilter
	{
		public LinkFilter(Type filterType) : base(filterType)
		{
		}
	}
}
