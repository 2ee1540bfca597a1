/*
 * Pairs a reflected field or method with its filter attribute, so both expose a shared title and a
 * list of required filters.
 */
using System.Reflection;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public abstract class FilterMember
	{
		public abstract string Title { get; }

		/// <summary>
		/// Starts as an empty array rather than null.
		/// </summary>
		public RequiresFilter[] requirements = new RequiresFilter[0];
	}

	public class FilterField : FilterMember
	{
		public FieldInfo info;
		public FilterParam attr;

		public override string Title
		{
			get
			{
				// Title reads from attr, so attr must be assigned before Title is used.
				return attr.Title;
			}
		}
	}

	public class FilterMethod : FilterMember
	{
		public MethodInfo info;
		public FilterFunc attr;

		public override string Title
		{
			get
			{
				return attr.Title;
			}
		}
	}
}
