/*
 * Passes while the suit data recorder is recording, without looking at suits. Otherwise it passes
 * when any live suit reports an FPS above zero.
 */
using Studio.Scripts.Definitions.Performance;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateAnyLiveOrRecording : CompareState
    {
        public override bool Pass()
        {
            if (SuitDataRecorder.I.IsRecording())
            {
                return true;
            }

            var activeSuits = StudioBehavior.LiveAliveSuits;
            foreach (var suit in activeSuits)
            {
                if (suit.FPS > 0f)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
