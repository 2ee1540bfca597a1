/*
 * Creates a GraphEntry for each series of a GraphDataSourceProvider, admitting only series that
 * are enabled or focused, the same ones RefreshRange uses for the shared range.
 */
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Graphs;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;

namespace Studio.Scripts.Graphs
{
    public class GraphList : ExternalDataSourceInstancer<GraphWrapperAbstract, GraphWrapperAbstract, GraphEntry, GraphDataSourceProvider>
    {
        protected override bool AcceptEntry(GraphWrapperAbstract value)
        {
            return value.enabled || value.focused;
        }
    }
}
