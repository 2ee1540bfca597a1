/*
 * Fills the hierarchy source for the unpaired live view from four data sources: trackers, actors,
 * faces and smart gloves. Start empties the source and wraps each source's current items. It then
 * subscribes, so later additions and removals are wrapped or unwrapped by type.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Face.Shared;
using static SSRInfo;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchySceneProviderLiveUnpaired : HierarchySceneProvider
    {
        [SerializeField]
        private DataSourceVr _trackers;

        [SerializeField]
        private DataSourceActors _actors;
        
        [SerializeField]
        private FaceDataSource _faces;

        [SerializeField]
        private DataSourceSmartGloves _gloves;
        
        protected void Start()
        {
            // Reading Source creates _source if needed, and the lines below then use that field
            // directly.
            Source.Clear();
            _source.AddAndWrapObjects(_trackers.Data);
            // Each handler pair is typed to its source's item, so every item is wrapped and later
            // removed as that type.
            _trackers.OnAddItem += _source.AddAndWrap<VRTrackerHierarchy>;
            _trackers.OnRemoveItem += _source.RemoveWrapped<VRTrackerHierarchy>;

            _source.AddAndWrapObjects(_actors.Data);
            _actors.OnAddItem += _source.AddAndWrap<SmartsuitStudioActorValuable>;
            _actors.OnRemoveItem += _source.RemoveWrapped<SmartsuitStudioActorValuable>;

            _source.AddAndWrapObjects(_faces.Data);
            _faces.OnAddItem += _source.AddAndWrap<Definitions.Face.Face>;
            _faces.OnRemoveItem += _source.RemoveWrapped<Definitions.Face.Face>;

            _source.AddAndWrapObjects(_gloves.Data);
            _gloves.OnAddItem += _source.AddAndWrap<global::Jalvorix.Smartsuit.Studio.SmartGloves>;
            _gloves.OnRemoveItem += _source.RemoveWrapped<global::Jalvorix.Smartsuit.Studio.SmartGloves>;

            _source.OnRemoveItem += item => { };
        }
    }
}
