/*
 * Supplies the hierarchy's data source and creates a HierarchyDataSource the first time Source is
 * read.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Valuables;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchySceneProvider : DataSourceProvider<RowElementWrapper>
    {
        protected HierarchyDataSource _source;
        public override StudioDataSource<RowElementWrapper> Source
        {
            get
            {
                // Subclasses read _source directly, so they must read Source once first, or the
                // field is still null.
                if (_source == null)
                {
                    _source = ScriptableObject.CreateInstance<HierarchyDataSource>();
                }
                return _source;
            }
        }
    }
}
