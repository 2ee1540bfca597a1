/*
 * Field attribute that describes a filter parameter, plus two marker attributes with no data, one
 * for injection and one for ignoring members.
 */
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class FilterParam :
	System.Attribute
	{
		public string Title { get; set; }
		public SourceType Source { get; set; }
		public bool EditorOnly { get; set; }
		public bool UseWidget { get; set; }
		public string[] Options { get; set; }
		public bool SupportsLive { get; set; }


		public enum SourceType
		{
			NONE,
			ACTOR,
			/// <summary>
			/// Smartsuit is an alias with the same underlying value as ACTOR.
			/// </summary>
			Smartsuit = ACTOR
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class InjectFilter : System.Attribute
	{
	}

	/// <summary>
	/// With no AttributeUsage, it may go on any target, but only once on each.
	/// </summary>
	public class FilterParamIgnore : System.Attribute
	{
	}
}
