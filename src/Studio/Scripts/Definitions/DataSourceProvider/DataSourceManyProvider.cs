/*
 * Merges several serialized sources of type H into one combined source. Start creates a fresh H,
 * copies each source's current items into it, and subscribes it to each source's add and remove
 * events, so later changes reach it. OnDestroy removes those subscriptions. Until Start runs,
 * Source returns null.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Definitions.DataSourceProvider
{
    public abstract class DataSourceManyProvider<T, H> : global::Jalvorix.Smartsuit.Studio.DataSourceProvider<T>
        where T : IValuable
        where H : StudioDataSource<T>
    {
        public override StudioDataSource<T> Source => combinedSource;
        [SerializeField] protected List<H> _sources;
        protected H combinedSource;

        protected void Start()
        {
            combinedSource = ScriptableObject.CreateInstance<H>();
            foreach (var source in _sources) {
                combinedSource.AddRange(source.DataList);
                source.OnRemoveItem += combinedSource.Remove;
                source.OnAddItem += combinedSource.Add;
            }
        }

        protected void OnDestroy() {
            // The new method-group delegates compare equal to those added in Start, so -= removes
            // them.
            foreach (var source in _sources) {
                source.OnRemoveItem -= combinedSource.Remove;
                source.OnAddItem -= combinedSource.Add;
            }
        }
    }
}
