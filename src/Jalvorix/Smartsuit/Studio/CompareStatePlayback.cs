/*
 * Passes when each enabled playback check matches: whether a recording is loaded, whether it is
 * playing, and whether it loops.
 */
using UnityEngine.Scripting;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStatePlayback : CompareState
    {
        public bool useHasRecording;
        public bool hasRecording;
        public bool useIsPlaying;
        public bool isPlaying;
        public bool useLooping;
        public bool isLooping;
        public override bool Pass()
        {
            // A check whose use flag is false is skipped, so with all three off the condition
            // always passes.
            if (!useHasRecording || hasRecording == (RawPlayback.currentRecording != null))
            {
                if (!useIsPlaying || RawPlayback.PlayingS == isPlaying)
                {
                    if (!useLooping || RawPlayback.LoopS == isLooping)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
