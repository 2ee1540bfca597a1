/*
 * Creates wrapper rows for a hierarchy's child entries. The write-only HierarchySource property
 * passes a HierarchyDataSource to the base instancer, which builds the rows from it.
 */
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Definitions.Valuables;
using UnityEngine;

namespace Studio.Scripts.Hierarchy
{
    public class HierarchyChildrenList : DataSourceInstancer<RowElementWrapper, RowElementWrapper, HierarchyWrapperRowEntry, HierarchyDataSource>
    {
        public HierarchyDataSource HierarchySource
        {
            set { base.DataSource = value; }
        }
    }
}
