/*
 * Base for components that take suit frames from the shared receiver: Start subscribes to its
 * OnSuitFrame event and OnDestroy unsubscribes. Each frame must pass the subclass's AcceptFrame
 * and may bind HubID through auto-selection. It is dropped unless it matches HubID or HubID is
 * "Any", then counted and passed to OnFrameReceived. FixedUpdate turns the count into a per-second
 * rate.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    public abstract class SensorReceiver : MonoBehaviour
    {
        public string HubID;
        private int frameCount = 0;
        private int previousSecond = 0;
        internal abstract bool AcceptFrame(ref Frame hub);
        internal abstract bool CanSelectSmartsuit(string suitname);
        public bool autoSelect = true;
        private float _fps = 0;

        public string HubIDSanitized
        {
            get
            {
                return SanitizeHubID();
            }
        }

        /// <summary>
        /// Keeps only ASCII letters and digits, then the last three characters: "hub-42X" gives
        /// "42X". When nothing is left it uses "OOO" plus the actor's index from ActorsManager, or
        /// 0 for other receivers, so index 5 gives "OO5".
        /// </summary>
        public string SanitizeHubID()
        {
            int index = 0;

            if (this is Jalvorix.Smartsuit.Studio.SmartsuitStudioActor)
            {
                Jalvorix.Smartsuit.Studio.SmartsuitStudioActor actor = this as Jalvorix.Smartsuit.Studio.SmartsuitStudioActor;
                index = Jalvorix.Smartsuit.Studio.ActorsManager.I.GetActorIndex(actor);
            }

            string res = new string(HubID.Where(c => "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".Contains(c)).ToArray());

            if( string.IsNullOrEmpty(res) == true )
                res = "OOO" + index;

            while (res.Length > 3) res = res.Substring(res.Length - 3);

            return res;
        }

        protected void Start()
        {
            Jalvorix.Smartsuit.Networking.SmartsuitReceiver.I.OnSuitFrame += OnSuitFrame;
        }

        protected void OnDestroy()
        {
            Jalvorix.Smartsuit.Networking.SmartsuitReceiver.I.OnSuitFrame -= OnSuitFrame;
        }

        internal virtual void OnSuitFrame(ref Frame hub)
        {
            if (!AcceptFrame(ref hub))
            {
                return;
            }

            // Binds to the first suit name the subclass allows, then turns auto-selection off.
            if (autoSelect)
            {
                if (CanSelectSmartsuit(hub.name))
                {
                    HubID = hub.name;
                    autoSelect = false;
                }
            }

            if (hub.name != HubID && HubID != "Any")
            {
                return;
            }

            frameCount++;
            OnFrameReceived(ref hub);
        }

        internal virtual void OnFrameReceived(ref Frame hub)
        {
            Debug.Log(hub.name);
        }

        protected virtual void FixedUpdate()
        {
            // Runs when Time.time enters a new whole second, so FPS holds the frames counted since
            // the previous change.
            if ((int)Time.time > this.previousSecond)
            {
                _fps = this.frameCount;
                this.frameCount = 0;
                this.previousSecond = (int)Time.time;
            }
        }

        public float FPS { get { return _fps; } }
    }
}
