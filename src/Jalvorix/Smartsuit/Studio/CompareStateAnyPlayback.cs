/*
 * Passes when at least one playback suit is alive in StudioBehavior.
 */
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateAnyPlayback : CompareState
    {
        public override bool Pass()
        {
            return StudioBehavior.PlaybackAliveSuits.Count > 0;
        }
    }
}
