/*
 * Receives UDP data through the UDPReceiver base and discards every packet, because OnDataReceived
 * is empty.
 */
using System.Net;
using Jalvorix.Smartsuit3.dev.scripts.Shared;

namespace Jalvorix.Smartsuit.Studio
{
    public class DummyUDPReceiver : UDPReceiver
    {
        public override void OnDataReceived(byte[] data, IPEndPoint endPoint)
        {
        }
    }
}
