/*
 * Attribute for filter methods; its title and its editor-only and live flags are set as named
 * arguments, and any flag left unset stays false.
 */
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
	public class FilterFunc :
	System.Attribute
	{
		public string Title { get; set; }
		public bool EditorOnly { get; set; }
		public bool SupportsLive { get; set; }
	}
}
