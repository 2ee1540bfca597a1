/*
 * Condition on the actor of the nearest IActorProvider parent, checking its playback and live
 * flags.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine.Scripting;

namespace Jalvorix.Smartsuit.Studio
{
    public class CompareStateDiagnosticIsPlayback : CompareStateWithBehaviorGeneric<IActorProvider>
    {
        public bool UsePlayback;
        public bool IsPlayback;
        public bool UseLive;
        public bool IsLive;
        /// <summary>
        /// Each Use flag turns its check on, and a check left off passes. With UsePlayback and
        /// IsPlayback set, only playback actors pass; without a found target, nothing passes.
        /// </summary>
        public override bool Pass()
        {
            base.Pass();
            if (base.Pass())
            {
                if (!UsePlayback || (IsPlayback == target.Actor.isPlayback))
                {
                    if (!UseLive || (IsLive == target.Actor.isLive))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
