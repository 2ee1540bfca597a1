namespace Jalvorix.Smartsuit.Networking
{
    /// <summary>
    /// Stands for every suit behind a broadcast address, so a request can be sent to all of them.
    /// It is always reachable (the sender checks TTL and SupportsWiFiAPI before sending) and has
    /// no frames, body or settings of its own; commands it would send itself do nothing.
    /// </summary>
    public class BroadcastSmartsuit : ISmartsuit
    {
        private readonly string ip;

        public BroadcastSmartsuit(string ip)
        {
            this.ip = ip;
        }

        public string IpAddress()
        {
            return ip;
        }

        public float FPS => 0;

        public float TTL => 2.0f;

        public bool SupportsWiFiAPI => true;

        public int HubVersion => 1;

        public Body dimensions => default;

        public void Calibrate()
        {
        }

        public void Restart()
        {
        }

        public void Unicast()
        {
        }

        public void Broadcast()
        {
        }

        public void SetBodyDimensions(Body body)
        {
        }
    }
}
