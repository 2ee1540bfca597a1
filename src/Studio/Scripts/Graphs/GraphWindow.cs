/*
 * Registers the graph panel as a floating panel with the GRAPH_PANEL identity.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Graphs
{
    public class GraphWindow : FloatingPanel
    {
        public override FloatingPanelIdentity Identity { get; } = FloatingPanelIdentity.GRAPH_PANEL;
    }
}
