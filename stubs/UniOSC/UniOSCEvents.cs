// Stand-in for UniOSC's receiving side: UniOSCConnection (where OSC goes out to), UniOSCEventTarget and UniOSCEventArgs; no OSC is received.
using OSCsharp.Data;
using UnityEngine;

namespace UniOSC
{
    public class UniOSCConnection : MonoBehaviour
    {
        public string oscOutIPAddress = "127.0.0.1";

        public int oscOutPort = 8000;
    }

    public class UniOSCEventArgs
    {
        public UniOSCEventArgs(string address, OscPacket packet)
        {
            Address = address;
            Packet = packet;
        }

        public string Address { get; }

        public OscPacket Packet { get; }
    }

    public abstract class UniOSCEventTarget : MonoBehaviour
    {
        public abstract void OnOSCMessageReceived(UniOSCEventArgs args);
    }
}
