/*
 * Method or field attribute naming the filter types a member depends on.
 */
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class RequiresFilter :
	System.Attribute
	{
		public Type[] RequiredFilters { get; private set; }

		/// <summary>
		/// Called with no arguments, params gives an empty array; otherwise the array passed in is
		/// stored as is, not copied.
		/// </summary>
		public RequiresFilter(params Type[] requiredFilters)
		{
			RequiredFilters = requiredFilters;
		}
	}
}
