/*
 * Class attribute holding one filter type; a class may carry several of these.
 */
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireFilter : System.Attribute
	{
		public Type filterType { get; }

		public RequireFilter(Type filterType)
		{
			// The type is stored without a null check.
			this.filterType = filterType;
		}
	}
}
