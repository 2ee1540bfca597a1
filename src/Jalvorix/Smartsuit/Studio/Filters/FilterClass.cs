/*
 * Attribute that describes a filter class: its title, order, group, body-model and data
 * requirements, and flags for Studio display, live support, hidden and always-on states,
 * persistence and 8G. The constructor sets every value, and the private setters keep them from
 * being changed from outside. A class may carry several of these, and subclasses inherit them.
 */
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public class FilterClass :
		System.Attribute,
		IFilterSetup
	{
		public string Title { get; private set; }
		public bool DisplayInStudio { get; private set; }
		public int Order { get; private set; }
		public bool SupportsLive { get; private set; }
		public FilterGroup Group { get; private set; }
		public FilterSuitBodyModelMode RequirementBodyModel { get; private set; }
		public FilterSuitDataMode RequirementData { get; private set; }
		public bool Hidden { get; private set; }
		public bool HiddenLive { get; private set; }
		public bool AlwaysOnLive { get; private set; }
		public bool AlwaysOnPlayback { get; private set; }
		public bool Persisted { get; private set; }
		public bool LockedOnLive { get; private set; }
		public bool Requires8G { get; private set; }
		public string Description { get; private set; }

		/// <summary>
		/// The last three parameters are optional: if they are left out, persisted and requires8G
		/// default to false and description to an empty string.
		/// </summary>
		public FilterClass(string title, bool displayInStudio, int order, bool supportsLive, FilterGroup group
											 , FilterSuitBodyModelMode bodyModelRequirement
											 , FilterSuitDataMode dataRequirement, bool hiddenFilter, bool hiddenLiveFilter
											 , bool alwaysOnLiveFilter, bool alwaysOnPlayback, bool persisted = false, bool requires8G = false, string description = "")
		{
			Title = title;
			DisplayInStudio = displayInStudio;
			Order = order;
			SupportsLive = supportsLive;
			Group = group;
			RequirementBodyModel = bodyModelRequirement;
			RequirementData = dataRequirement;
			Hidden = hiddenFilter;
			HiddenLive = hiddenLiveFilter;
			AlwaysOnLive = alwaysOnLiveFilter;
			AlwaysOnPlayback = alwaysOnPlayback;
			Persisted = persisted;
			Requires8G = requires8G;
			Description = description;
			// No parameter sets LockedOnLive, so it is always false here.
			LockedOnLive = false;
		}
	}
}
