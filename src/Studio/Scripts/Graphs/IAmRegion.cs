/*
 * Time window a graph shows; GraphDataSourceProvider keeps EndTime equal to StartTime plus
 * Duration.
 */
using UnityEngine;

namespace Studio.Scripts.Graphs
{
    public interface IAmRegion
    {
        float StartTime { get; }

        float EndTime { get; }

        float Duration { get; }
    }
}
