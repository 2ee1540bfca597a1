/*
 * Serves a set of graph wrappers as a Studio data source asset and switches their highlight flags,
 * either picking out one graph or marking all of them.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Graphs.Asset", menuName = "Studio/Sources/Graph data", order = 2)]

    public class GraphDataSource : StudioDataSource<global::Studio.Scripts.Graphs.GraphShared.GraphWrapperAbstract>
    {
        public void Highlight(global::Studio.Scripts.Graphs.GraphShared.GraphWrapperAbstract graph)
        {
            // Every other item is lowlighted, so passing null or a graph not in the set leaves
            // none highlighted.
            foreach (var item in _data)
            {
                item.Highlight = item == graph;
            }
        }
        
        public void HighlightAll()
        {
            foreach (var item in _data)
            {
                item.Highlight = true;
            }
        }
    }

}
