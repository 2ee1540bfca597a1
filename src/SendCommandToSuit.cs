/*
 * Broadcasts a CommandSuitPrivate message to this object and its children, either with the
 * receiver and own IP strings or with the receiver IP alone, from context menu entries or a key
 * press; it can also log the IPv4 addresses of active network interfaces.
 */
using System.Net.NetworkInformation;
using UnityEngine;

public class SendCommandToSuit : MonoBehaviour
{
    [ContextMenu("CommandSuitPrivateSpecific")]
    public void sendMsg()
    {
        // Receivers get one string[] argument here but a plain string in sendMsgauto, so each
        // handler must accept the matching type.
        this.BroadcastMessage("CommandSuitPrivate", new[] { receiverIP, MyIP});
    }
    public string receiverIP;
    public string MyIP;


    [ContextMenu("CommandSuitPrivateAuto")]
    public void sendMsgauto()
    {
        this.BroadcastMessage("CommandSuitPrivate", receiverIP);
    }


    [ContextMenu("Show Network interfaces")]
    public static void showNIs()
    {
       foreach (NetworkInterface i in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (i.OperationalStatus==OperationalStatus.Up)
            {
                foreach (UnicastIPAddressInformation addressInfo in i.GetIPProperties().UnicastAddresses)
                {
                    if (addressInfo.Address.AddressFamily==System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        byte[] bytes = addressInfo.Address.GetAddressBytes();
                        string address = addressInfo.Address.ToString();
                        // A fixed third address byte marks the interface with a hotspot note in
                        // the log.
                        if (bytes[2]==137)
                        {
                            Debug.Log(i.Name + "==> " + address + " Is Hotspot.. call me maybe");
                        }else
                        {
                            Debug.Log(i.Name + "==> " + address);
                        }
                    }
                }

            }
        }
    }


    public KeyCode SendToMeKey = KeyCode.O;
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(SendToMeKey))
        {
            sendMsg();
        }
    }





}
