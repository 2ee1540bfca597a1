/*
 * Tracks when live suit data last arrived for the parent actor. Each received packet that is not
 * playback and whose suit name equals the actor's HubID stores its timestamp in tPoseTimestamp.
 * While the actor is not alive, Update clears lastTPose and that timestamp every frame.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Networking;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class RecorderActor : MonoBehaviour
    {
        SmartsuitStudioActor actor;

        public byte[] lastTPose;

        public float tPoseTimestamp;

        private void Start()
        {
            actor = this.GetComponentInParentPerformance<SmartsuitStudioActor>();

            SmartsuitReceiver.I.OnSuitData += OnSuitData;
        }

        private void Update()
        {
            if (!actor.actorAlive)
            {
                lastTPose = null;
                tPoseTimestamp = 0;
            }
        }

        private void OnDestroy()
        {
            if (SmartsuitReceiver.I)
            {
                SmartsuitReceiver.I.OnSuitData -= OnSuitData;
            }
        }

        private void OnSuitData(float timestamp, SuitDataState state, string suitName, byte[] data)
        {
            if (!state.isPlayback && suitName == actor.HubID)
            {
                tPoseTimestamp = timestamp;
            }
        }
    }
}
