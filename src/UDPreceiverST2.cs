/*
 * Receives pose packets over UDP on a background thread and applies the latest one to this
 * GameObject's transform on the main thread. ReceiveData uses each packet's first character to
 * pick pose, fence or leap handling. parsePose fills the position and rotation shared between the
 * threads, and gotMessage tells Update a new pose is waiting. Update also shows how many
 * receive-loop iterations ran in the last whole second.
 */
using System;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;

public class UDPreceiverST2 : MonoBehaviour
{
    private Thread receiveThread;
    private UdpClient client;
    public Text fpsTxt;
    public int port;
    public bool enableUDP = false;

    protected Vector3 position;
    protected Vector3 rotation;

    public byte[] dataReceivedFence;
	public byte[] dataReceivedLeap;

    /// <summary>
    /// Our main UDP registered obtains the pose.
    /// So set the bool to true and it applies to the gameobject that is running this script.
    /// This bool is manually set to false.
    /// </summary>
    public Boolean gotMessage
    {
        get;
        set;
    }

    /// <summary>
    /// This bool tells the app that we obtained the "fence" pose and then it automatically updates the online fence viz.
    /// </summary>
    public Boolean fenceUpdate
    {
        get;
        set;
    }

    public Boolean LeapMotionUpdate
    {
        get;
        set;
    }

    public void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        init();
    }

    private int previousSecond = 0;
    private int fps = 0;

    public void Update()
    {
        // fps is counted on the receive thread once per loop iteration, failed ones included, and
        // reset here when the whole-second part of Time.time changes; fpsTxt must be assigned.
        if ((int)Time.time != previousSecond)
        {
            previousSecond = (int)Time.time;
            fpsTxt.text = "fps: " + fps;
            fps = 0;
        }

        if (enableUDP == true)
        {
            if (gotMessage == true)
            {
                this.transform.position = new Vector3(position.x, position.y, position.z);
                this.transform.rotation = Quaternion.Euler((rotation));
                gotMessage = false;
            }
        }
    }

    protected string lastReceivedUDPPacket = "";

    protected void init()
    {
        receiveThread = new Thread(new ThreadStart(ReceiveData));
        receiveThread.IsBackground = true;
        receiveThread.Start();
    }

    /// <summary>
    /// Keeps the low 31 bits as a signed value: the shift drops bit 31, and the int division by 2
    /// carries bit 30 into the sign. So 100 stays 100 and 0x7FFFFFFF becomes -1; the division is in
    /// integers, before any scaling.
    /// </summary>
    float convert(uint data)
    {
        data <<= 1;
        return (Int32)data / 2;
    }
    // receive thread
    public void ReceiveData()
    {
        client = new UdpClient(port);
        // IsAlive is true for the thread running this loop, so the loop ends only when the thread
        // is aborted; per-packet exceptions are caught and printed.
        while (receiveThread.IsAlive)
        {
            try
            {
                fps++;
                IPEndPoint anyIP = new IPEndPoint(IPAddress.Any, 0);
                byte[] data = client.Receive(ref anyIP);

                lastReceivedUDPPacket = Encoding.UTF8.GetString(data);

                // The packet kind is the first character of the UTF-8 text, and the length tests
                // count characters of that text. Any other packet clears gotMessage, which drops a
                // pose Update has not yet applied.
                if ((lastReceivedUDPPacket.StartsWith("p")) && (lastReceivedUDPPacket.Length >= 25))
                {
                    gotMessage = true;
                    parsePose(data);
                }

                //otherwise fence data
                else if ((lastReceivedUDPPacket.StartsWith("f")) && (lastReceivedUDPPacket.Length >= 29))
                {
                    dataReceivedFence = (byte[])data.Clone();
					parsePose(data);
					gotMessage = true;
					fenceUpdate = true;
				} else if (lastReceivedUDPPacket.StartsWith("l") && lastReceivedUDPPacket.Length >= 29)
				{
					dataReceivedLeap = (byte[])data.Clone();
					parsePose(data);
					LeapMotionUpdate = true;
					gotMessage = true;
				}
                else
                {
                    // don't show it
                    gotMessage = false;
                }
            }
            catch (Exception err)
            {
                lastReceivedUDPPacket = "Error";
                print(err.ToString());
            }
        }
    }

    /// <summary>
    /// Reads six 4-byte values after the 1-byte tag. Bytes 1, 5 and 9 give position x, z and y
    /// divided by 100000, so 150000 gives 1.5. Bytes 13, 17 and 21 give rotation y, negated x and z
    /// divided by 2777.7778, so 250000 gives about 90.
    /// </summary>
    void parsePose(byte[] data)
    {
        uint rawValue = BitConverter.ToUInt32(data, 1);
        position.x = convert(rawValue) / 100000;

        rawValue = BitConverter.ToUInt32(data, 5);
        position.z = convert(rawValue) / 100000;

        rawValue = BitConverter.ToUInt32(data, 9);
        position.y = convert(rawValue) / 100000;

        rawValue = BitConverter.ToUInt32(data, 13);
        rotation.y = convert(rawValue) / 2777.7778f;

        rawValue = BitConverter.ToUInt32(data, 17);
        rotation.x = -convert(rawValue) / 2777.7778f;

        rawValue = BitConverter.ToUInt32(data, 21);
        rotation.z = convert(rawValue) / 2777.7778f;
    }

    void OnDisable()
    {
        if (receiveThread != null)
            receiveThread.Abort();

        if (client != null)
            client.Close();
    }

    void OnApplicationQuit()
    {
        if (receiveThread != null)
            receiveThread.Abort();

        if (client != null)
            client.Close();
    }

    public Vector3 getPosition()
    {
        return position;
    }

    public Vector3 getRotation()
    {
        return rotation;
    }
}
