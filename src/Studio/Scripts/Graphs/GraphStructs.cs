/*
 * Carries what a hover hit found: the series, the tooltip position in panel pixels, the value in
 * data units, the time and the frame index. It also declares a serializable UnityEvent of it so
 * listeners can be wired in the inspector.
 */
using System;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Graphs.GraphShared;
using UnityEngine;

namespace Studio.Scripts.Graphs
{
    [Serializable]
    public struct GraphHoverData{
        public GraphWrapperAbstract graph;
        public Vector3 position;
        public float value;
        public float time;
        public int frame;
    }

    [Serializable]
    public class UnityEventGraphHoverData : UnityEngine.Events.UnityEvent<GraphHoverData>{}
}
