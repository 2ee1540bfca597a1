/*
 * Packs one binary frame per forwarded actor through Actor2HubFrame: live actors come first when
 * live forwarding is on, then playback actors when playback forwarding is on. Each list entry
 * holds one actor, and the list may be empty.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;

namespace Studio.Scripts.Live.Serializers
{
    public class StudioBinaryLiveSerializer : ILiveSerializer, IValuable
    {

        public List<byte[]> Serialize(StudioInputData input)
        {
            List<byte[]> list = new List<byte[]>();
            if (input.ForwardLive)
            {
                foreach (SmartsuitStudioActorValuable actorInput in input.LiveActors)
                {
                    // Both the stream-level flag and the actor's own forward flag must be set; an
                    // actor whose flag is off is skipped without leaving a gap in the list.
                    if (actorInput.forward)
                    {
                        Frame frame = Actor2HubFrame.FromActor(actorInput.Actor, false);
                        list.Add(Actor2HubFrame.PackFrame(frame));
                    }
                }
            }
            if (input.ForwardPlayback)
            {
                foreach (SmartsuitStudioActorValuable actorInput in input.PlaybackActors)
                {
                    if (actorInput.forward)
                    {
                        Frame frame = Actor2HubFrame.FromActor(actorInput.Actor, false);
                        list.Add(Actor2HubFrame.PackFrame(frame));
                    }
                }
            }
            return list;
        }

        public string AsValue()
        {
            return "Binary v1";
        }
    }
}
