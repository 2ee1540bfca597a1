/*
 * Implemented by graph windows; GraphFactory sets the title, time machine and source through it.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Graphs.GraphShared
{
    public interface IGraphData
    {
        string Title { get; set; }

        void SetSource(GraphDataSource source);
        void SetTimeMachine(ITimeMachine timeMachine);
    }
}
