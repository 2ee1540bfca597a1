/*
 * An asset that holds two serialized lists of filter setup entries, one for production and one for
 * development; listType chooses which list defaultFilters returns. DefaultFilters returns that
 * same list as a new array. Each FilterSetupInfo exposes its serialized fields through the
 * IFilterSetup properties. Entries are identified only by assemblyQualifiedName, both for equality
 * and hashing. They convert implicitly to and from that name string, and from a FilterStruct.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FiltersStaticList.Asset", menuName = "Studio/Filters/Filters static list", order = 0)]
public class FiltersStaticList : ScriptableObject
{
	[SerializeField]
	public ListType listType;

	[SerializeField]
    private List<FilterSetupInfo> productionFilters = new List<FilterSetupInfo>();

    [SerializeField]
    private List<FilterSetupInfo> developmentFilters = new List<FilterSetupInfo>();

    public List<FilterSetupInfo> defaultFilters
    {
        get
        {
            // Any value other than DEVELOPMENT, including PRODUCTION, returns productionFilters.
            switch (listType)
            {
                default:
                    // This is the live serialized list, so adding to or removing from it changes
                    // the asset's data.
                    return productionFilters;
                case ListType.DEVELOPMENT:
                    return developmentFilters;
            }
        }
    }

    public FilterSetupInfo[] DefaultFilters
    {
        get
        {
            // ToArray builds a new array, so resizing the result leaves the list untouched, though
            // the elements are the same objects.
            return defaultFilters.ToArray();
        }
    }

    [Serializable]
    public class FilterSetupInfo : IFilterSetup
    {
        /// <summary>
        /// This is the only key used by Equals, GetHashCode and the string conversions, so two
        /// entries with the same name but different settings count as equal.
        /// </summary>
        public string assemblyQualifiedName;
		public string name;
		public bool displayInStudio;
		public int order;
		public bool supportsLive;
		public FilterGroup group;
		public FilterSuitBodyModelMode requirementBodyModel;
		public FilterSuitDataMode requirementData;
		public bool hidden;
		public bool hiddenLive;
		public bool alwaysOnLive;
		public bool alwaysOnPlayback;
		public bool persisted;
		public bool requires8G;
		public string description;
		public bool lockedOnLive;

		/// <summary>
		/// These three fields have no IFilterSetup property below and are not set by the
		/// FilterStruct conversion, apart from firstTimeOn being set to false.
		/// </summary>
		public bool useFilter = false;
		public bool expanded = false;
		public bool firstTimeOn = false;
		public string Title => name;
		public bool DisplayInStudio => displayInStudio;
		public int Order => order;
		public bool SupportsLive => supportsLive;
		public FilterGroup Group => group;
		public FilterSuitBodyModelMode RequirementBodyModel => requirementBodyModel;
		public FilterSuitDataMode RequirementData => requirementData;
		public bool Hidden => hidden;
		public bool HiddenLive => hiddenLive;
		public bool AlwaysOnLive => alwaysOnLive;
		public bool AlwaysOnPlayback => alwaysOnPlayback;
		public bool Persisted => persisted;
		public bool Requires8G => requires8G;
		public string Description => description;
		public bool LockedOnLive => lockedOnLive;

		public override bool Equals(object obj)
        {
            if (obj == null) return false;

            var other = obj.GetType();
            // This is an exact type check, so an instance of a derived class never equals a
            // FilterSetupInfo.
            if (other != typeof(FilterSetupInfo)) return false;

            return assemblyQualifiedName == ((FilterSetupInfo)obj).assemblyQualifiedName;
        }

        public override int GetHashCode()
        {
            // An entry whose assemblyQualifiedName is null throws NullReferenceException here, for
            // example when used as a dictionary key.
            return assemblyQualifiedName.GetHashCode();
        }

        public static implicit operator string(FilterSetupInfo info)
        {
            // Returns only the name; converting a null entry throws.
            return info.assemblyQualifiedName;
        }

        /// <summary>
        /// Builds an entry with only the name set. Because equality uses only the name, a bare type
        /// name can be used to find or compare entries in a list.
        /// </summary>
        public static implicit operator FilterSetupInfo(string assemblyName)
        {
            return new FilterSetupInfo { assemblyQualifiedName = assemblyName };
        }

        /// <summary>
        /// Copies the identity and the display, group, requirement and visibility settings from the
        /// FilterStruct. description, persisted, requires8G, lockedOnLive, useFilter and expanded
        /// keep their defaults.
        /// </summary>
        public static implicit operator FilterSetupInfo(FilterStruct filterInfo)
        {
            var info = new FilterSetupInfo();
            info.assemblyQualifiedName = filterInfo.type.AssemblyQualifiedName;
            info.alwaysOnLive = filterInfo.AlwaysOnLive;
            info.name = filterInfo.Title;
            info.displayInStudio = filterInfo.DisplayInStudio;
            info.order = filterInfo.Order;
            info.supportsLive = filterInfo.SupportsLive;
            info.group = filterInfo.Group;
            info.requirementBodyModel = filterInfo.RequirementBodyModel;
            info.requirementData = filterInfo.RequirementData;
            info.hidden = filterInfo.Hidden;
            info.hiddenLive = filterInfo.HiddenLive;
            info.alwaysOnPlayback = filterInfo.AlwaysOnPlayback;
            info.firstTimeOn = false;

            return info;
        }
    }

	/// <summary>
	/// Selects which serialized list defaultFilters returns.
	/// </summary>
	public enum ListType
	{
		PRODUCTION,
		DEVELOPMENT
	}
}
