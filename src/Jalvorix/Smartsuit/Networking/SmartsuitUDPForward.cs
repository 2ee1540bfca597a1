/*
 * Sends each Smartsuit actor's data over UDP after its filters run, to every configured IP. Each
 * actor gets its own port from actorPorts. OnModuleStarted subscribes to the static
 * OnAfterFiltersStatic event and OnDestroy unsubscribes from it. Changes to the base port or to
 * the split-ports flag reorder the port assignments.
 */
using System;
using Jalvorix.Smartsuit.Commands;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking
{
    public class SmartsuitUDPForward : StudioUDPForward
    {
        [SerializeField] private BoolVariable splitPorts;
        
        [SerializeField] private BoolReference _forwardJson = new BoolReference() {Value = false};

        [SerializeField] private DataSourceActorPort actorPorts;
        
        [SerializeField]
        private IntVariable _globalPlaybackOverride;

        [SerializeField]
        private IntVariable _globalLiveOverride;
        
        
        protected override void OnModuleStarted()
        {
            actorPorts.Clear();
            actorPorts.UniquePorts = splitPorts.Value;
            SmartsuitStudioActor.OnAfterFiltersStatic += SmartsuitStudioActor_OnAfterFiltersStatic;
            // Toggling split ports updates UniquePorts before reordering, so the new mode decides
            // the assignments.
            port.OnChange.AddListener((val) => actorPorts.ReOrder(val));
            splitPorts.OnChange.AddListener((val) =>
            {
                actorPorts.UniquePorts = val;
                actorPorts.ReOrder(port.Value);
            });
        }

        private void SmartsuitStudioActor_OnAfterFiltersStatic(SmartsuitStudioActor actor)
        {
            if (ShouldForwardActor(actor))
            {
                ip.ForeachAct(p => ForwardSmartsuit(actor, p));
            }
        }

        private void OnDestroy()
        {
            SmartsuitStudioActor.OnAfterFiltersStatic -= SmartsuitStudioActor_OnAfterFiltersStatic;
            base.OnDestroy();
        }
        

        private bool ShouldForwardActor(SmartsuitStudioActor actor)
        {
            // Only actors flagged forwardActor qualify. They are then sent only when live with the
            // live override at 2, or in playback with the playback override at 2.
            return   actor.forwardActor &&(
                (actor.isLive && _globalLiveOverride.Value == 2) ||
                                  (   actor.isPlayback && _globalPlaybackOverride.Value == 2));
        }

        private void ForwardSmartsuit(SmartsuitStudioActor actor, string ip)
        {
            try
            {
                if (false == _forward.Value) return;
                // The per-actor entry is looked up by sanitized hub ID and live state, with the
                // global port value passed in.
                int portValue = actorPorts.GetEntryFromActor(actor.HubIDSanitized, actor.isLive, port.Value).value;

                // ShouldForward rejects port 0 and loopback targets inside the receiver's port
                // range, and shows an alert when it does.
                if(false == ShouldForward(ip, portValue)) return;

                byte[] data = null;

                // Raw data takes precedence; with JSON forwarding on and raw off, data stays null
                // and nothing is sent.
                if (rawData) //we should forward the raw data
                {
                    data = actor.CurrentRawData;
                }
                else if (_forwardJson == false) //not raw data and not json forwarding
                {
                    // Without raw forwarding, the actor is converted to a hub frame and packed
                    // into bytes.
                    data = Actor2HubFrame.PackFrame(Actor2HubFrame.FromActor(actor, false));
                }

                if (data != null) SendData(ip, data, portValue);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to forward Smartsuit:" + e.Message + "\n" + e.StackTrace);
            }
            
        }
    }
}
