/*
 * Lets playback data enter the same parse-and-notify path as network packets, using a loopback
 * endpoint on portRangeStart and the prefix "P_". The instance publishes itself through the static
 * IS in Awake.
 */
using System.Net;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Networking.Studio
{
    public class SmartsuitStudioReceiver : SmartsuitReceiver
    {
        public static SmartsuitStudioReceiver IS;

        protected void Awake()
        {
            base.Awake();
            IS = this;
        }

        internal Frame HandleData(byte[] data, SuitDataState state)
        {
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), portRangeStart);
            Frame hub = ParseAndNotify(data, endPoint, "P_", false, state);
            return hub;
        }

        internal void HandleData(Frame hub, IPEndPoint endPoint, SuitDataState state = null)
        {
            // The state is stored on the frame itself before the base class handles it.
            hub.state = state;
            base.HandleData(hub, endPoint, state);
        }
    }
}
