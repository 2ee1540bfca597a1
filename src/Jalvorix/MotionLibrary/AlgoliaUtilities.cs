using System.Collections.Generic;

namespace Jalvorix.MotionLibrary
{
    internal static class AlgoliaUtilities
    {
        /// <summary>
        /// Helper method to build the filter string.
        /// </summary>
        /// <param name="state">Current state.</param>
        /// <returns>Filter String respresntation.</returns>
        public static string BuildFilterString(SearchState state)
        {
            Dictionary<string, List<string>> kvps = new Dictionary<string, List<string>>();
            // Groups the selected value names by filter name; filters with nothing selected add no
            // entry.
            foreach (SearchFilter filter in state.Filters)
            {
                foreach (SearchFilterValue filterValue in filter.Values.Values)
                {
                    if (filterValue.Selected)
                    {
                        if (!kvps.ContainsKey(filter.Name))
                        {
                            kvps[filter.Name] = new List<string>();
                        }
                        kvps[filter.Name].Add(filterValue.Name);
                    }
                }

                //if filter is gender and actor_gender is all then remove everything and just use all.

                if (filter.Name == "actor_gender" && kvps.ContainsKey(filter.Name) && kvps[filter.Name].Count > 1)
                {
                    kvps.Remove(filter.Name);
                }
            }

            return BuildFilterString(kvps, state.FilterConjunction, state.FilterValueConjunction);
        }

        /// <summary>
        /// Helper method to build the filter string.
        /// </summary>
        /// <param name="filters">Filters catalogued as Dictionary representing the Filter and the list of values selected for that filter.</param>
        /// <param name="filterConjunction">And/Or conjunction between filters.</param>
        /// <param name="filterValueConjunction">And/Or conjunction between filter values.</param>
        /// <returns>Formatted filter string.</returns>
        public static string BuildFilterString(Dictionary<string, List<string>> filters, bool filterConjunction, bool filterValueConjunction)
        {
            // Null is returned for no filters, which Search treats as "send no filter".
            if (filters != null && filters.Count > 0)
            {
                var filterStr = "";
                // Parentheses wrap each group only when there are two or more filters, e.g.
                // {a:[x,y], b:[z]} with AND/OR gives "(a:'x' OR a:'y') AND (b:'z')".
                var leftBrace = filters.Count > 1 ? "(" : "";
                var rightBrace = filters.Count > 1 ? ")" : "";
                var conjunction = filterConjunction ? "AND" : "OR";
                var valueConjunction = filterValueConjunction ? "AND" : "OR";

                foreach (KeyValuePair<string, List<string>> kvp in filters)
                {
                    if (filterStr != "")
                    {
                        // Groups are joined by the filter conjunction, values within a group by
                        // the value conjunction.
                        filterStr += $" {conjunction} ";
                    }

                    var isFirst = true;
                    foreach (var v in kvp.Value)
                    {
                        if (isFirst)
                        {
                            // Values are quoted but not escaped.
                            filterStr += $"{leftBrace}{kvp.Key}:'{v}'";
                        }
                        else
                        {
                            filterStr += $" {valueConjunction} {kvp.Key}:'{v}'";
                        }

                        isFirst = false;
                    }
                    filterStr += rightBrace;
                }
                return filterStr;
            }

            return null;
        }

    }
}
