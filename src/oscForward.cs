using UnityEngine;
using UniOSC;
using OSCsharp.Data;

public class oscForward : UniOSCEventTarget
{
    public UniOSCConnection oscConnection;

    public override void OnOSCMessageReceived(UniOSCEventArgs args)
    {
        UniOSCEventDispatcherCB dispatcherCB = new UniOSCEventDispatcherCBSimple("127.0.0.1", oscConnection);
        dispatcherCB.SetBundleMode(false);

        // Keeps the incoming address so the forwarded message uses the same OSC path.
        dispatcherCB.oscOutAddress = args.Address;

        foreach (OscPacket oscPacket in args.Packet.Data)
        {
            dispatcherCB.AppendData(oscPacket);
        }

        dispatcherCB.SendOSCMessage();
        dispatcherCB.Dispose();
        dispatcherCB = null;
    }
}
