/*
 * A minimal ITimeMachine with a settable Time; FaceDebugEntry creates one with Time 5 for its
 * graph.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Face.UI
{
    public class SimpleTimeMachine : ITimeMachine
    {
        public float Time { get; set; }
    }
}
