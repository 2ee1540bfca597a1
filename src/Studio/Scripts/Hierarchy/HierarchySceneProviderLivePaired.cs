/*
 * Fills the hierarchy source with props and bins for the paired live view and keeps it in step
 * with their data sources.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchySceneProviderLivePaired : HierarchySceneProvider
    {
        [SerializeField]
        private DataSourceProp _props;

        [SerializeField]
        private DataSourceBin _bins;

        protected void Start()
        {
            // Reading Source here creates _source before the lines below use the field directly,
            // and Clear empties it first.
            Source.Clear();
            // Current items are wrapped before the add and remove handlers are attached, so later
            // changes arrive as events.
            _source.AddAndWrapObjects(_props.Data);
            _props.OnAddItem += _source.AddAndWrap<global::Jalvorix.Smartsuit.Studio.Prop>;
            _props.OnRemoveItem += _source.RemoveWrapped<global::Jalvorix.Smartsuit.Studio.Prop>;

            _source.AddAndWrapObjects(_bins.Data);
            _bins.OnAddItem += _source.AddAndWrap<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin>;
            _bins.OnRemoveItem += _source.RemoveWrapped<global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Bin>;
        }
    }
}
