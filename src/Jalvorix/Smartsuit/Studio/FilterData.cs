/*
 * Builds the list of available filters from a static list of filter setups. Init skips setups not
 * marked for use, resolves each setup's type from its name, wraps both in a FilterStruct and sorts
 * the result by Order before announcing the change. A FilterStruct forwards every setup property
 * to its Setup, and later turns the resolved type into a filter instance with that setup injected.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public class FilterStruct : IValuable, Filters.IFilterSetup
    {
        public Filters.IFilterSetup Setup;

        public string Title => Setup.Title;
        public Type type;

        public bool DisplayInStudio => Setup.DisplayInStudio;
        public int Order => Setup.Order;
        public bool SupportsLive => Setup.SupportsLive;
        public Filters.FilterGroup Group => Setup.Group;
        public Filters.FilterSuitBodyModelMode RequirementBodyModel => Setup.RequirementBodyModel;
        public Filters.FilterSuitDataMode RequirementData => Setup.RequirementData;
        public bool Hidden => Setup.Hidden;
        public bool HiddenLive => Setup.HiddenLive;
        public bool AlwaysOnLive => Setup.AlwaysOnLive;
        public bool AlwaysOnPlayback => Setup.AlwaysOnPlayback;
        public bool Persisted => Setup.Persisted;
        public bool Requires8G => Setup.Requires8G;

        public string Description => Setup.Description;
        public bool LockedOnLive => Setup.LockedOnLive;

        public string AsValue()
        { 
            return Title;
        }

        public Filters.Filter CreateFilter()
        {
            
            // Needs type to be non-null, with a public parameterless constructor and deriving from
            // Filters.Filter; otherwise the activation or the cast throws.
            var instance = (Filters.Filter)Activator.CreateInstance( type );
            instance.InjectSetup(this);
            return instance;
        }
    }
    [CreateAssetMenu(fileName = "Filters.Asset", menuName = "Studio/Sources/Filters data", order = 2)]
    public class FilterData : StudioDataSource<FilterStruct>
    {
        public FiltersStaticList definedFilters;

        protected override bool RequireInitialize => true;

        /// <summary>
        /// Resolves a type name in three steps: the full string, then the part before the first
        /// comma, then a scan of every type in every loaded assembly for that full name. It returns
        /// the first hit, or null. Example: for "Ns.Blur, FilterAsm" the second and third steps
        /// look for "Ns.Blur".
        /// </summary>
        static Type FindFlexibleType(string type)
        {
            var typeFullName = type.Split(',')[0];
            var fType = Type.GetType(type) ?? Type.GetType(typeFullName);
            if (fType == null)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (var atype in asm.GetTypes())
                    {
                        
                        if (atype.FullName == typeFullName)
                        {
        
                            return atype;
                        }
                    }
                }
            }

            return fType;
        }
        
        [ContextMenu("Init")]
        public override void Init()
        {
            this.Clear();
            foreach (var filter in definedFilters.defaultFilters)
            {
                if (filter.useFilter == false) continue;

                var declaredFilter = FindFlexibleType(filter);

                var info = new FilterStruct() {Setup = filter, type = declaredFilter};
                this._data.Add(info);
            }

            // Sorting happens once, after all setups are added, so the final order follows Order
            // rather than the order of definedFilters.
            _data = _data.OrderBySlow(x => x.Order).ToListSlow();
            TriggerDataChange();
        }
    }
}
