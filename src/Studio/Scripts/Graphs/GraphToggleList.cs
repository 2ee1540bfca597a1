/*
 * Lists toggle entries for a provider's series, narrowed by the words typed in a search field.
 */
using Studio.Scripts.Definitions.DataSourceProvider;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Graphs
{
    public class GraphToggleList : ExternalDataSourceInstancer<GraphWrapperAbstract, GraphWrapperAbstract, GraphToggleEntry, GraphDataSourceProvider>
    {
        public InputField searchField;
        
        protected override bool AcceptEntry(GraphWrapperAbstract value)
        {
            // Without a search field assigned, every series is listed.
            if (!searchField) return true;

            // The filter is case-insensitive, and any one word found inside the ID admits the
            // series: "hip knee" matches "LeftKnee".
            var filters = searchField.text.ToLowerInvariant().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (filters.Length == 0) return true;

            var valueId = value.ID.ToLowerInvariant();
            
            foreach (var filter in filters){
                if (valueId.Contains(filter)){
                    return true;
                }
            }

            return false;
        }
    }
}
