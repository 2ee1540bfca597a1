/*
 * Holds the studio's selectables, and reading ValidSelectables prunes every entry that reports
 * itself invalid; Init clears the list.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Valuables;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Selectables.Asset", menuName = "Studio/Sources/Studio selectables", order = 2)]
    public class DataSourceSelectable : StudioDataSource<ISelectable>
    {
        protected override bool RequireInitialize => true;

        public IList<ISelectable> ValidSelectables
        {
            get
            {
                // Invalid items are collected first and removed afterwards so the list is not
                // changed while it is being walked; the returned list is the backing list itself.
                var toRemove = new List<ISelectable>();
                DataList.WhereAndAct((s) => !s.ValidSelectable, (s) => { toRemove.Add(s); });
                toRemove.ForeachAct(RemoveSilent);
                return _data;
            }
        }

        /// <summary>
        /// Counting also prunes invalid entries as a side effect.
        /// </summary>
        public int ValidCount => ValidSelectables.Count;

        public override void Init()
        {
            Clear();
        }
    }
}
