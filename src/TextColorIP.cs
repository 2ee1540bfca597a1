/*
 * Colors an IP address text each frame and picks a receiver-type sprite by comparing it with the
 * addresses in availableNetworks. An address is judged by its first three bytes against each known
 * network and by whether its last byte is 255.
 */
using Jalvorix.Smartsuit.Studio;
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(Text))]
public class TextColorIP : MonoBehaviour
{
    private IpValidation ipValidation;
    [Space(20)]
    public StudioStringData availableNetworks;
    [Space(20)]

    public Image targetGraphic;
    public Sprite RecieverTypeUnicast;
    public Sprite RecieverTypeBroadcast;
    public Sprite RecieverTypeError;


    [Space(20)]
    public Color IpColorOk = Color.white;
    public Color IpColorSubmaskOk = Color.yellow;
    public Color IpColorBroadcast = Color.cyan;
    public Color IpColorError = Color.red;
    private Text txt;
    internal enum IpValidation
    {
        ThisDevice,       // Sender and reciever is the same
        BroadcastSame,
        SameNetwork,

        Other,
        BroadcastOther,
        NotValid,
    }
    // Start is called before the first frame update
    void Start()
    {
        // The Text is cached once; RequireComponent ensures it exists on this object.
        txt = this.GetComponentPerformance<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateColor();
    }

    private void UpdateColor()
    {
        IPAddress ent;
        // Text that does not parse as an IP address gets the error color and sprite.
        if (IPAddress.TryParse(txt.text, out ent))
        {
            byte[] entBytes = ent.GetAddressBytes();

            // Each entry must parse as an IP address, since IPAddress.Parse throws otherwise; with
            // no entries the previous color stays.
            foreach (var me in availableNetworks.Data)
            {
                byte[] meBytes = IPAddress.Parse(me.AsValue()).GetAddressBytes();
                // A match on the first three bytes ends the method: a.b.c.255 is broadcast, the
                // entry's own address is OK, and any other a.b.c.x is submask OK with the unicast
                // sprite.
                if (meBytes[0] == entBytes[0] && meBytes[1] == entBytes[1] && meBytes[2] == entBytes[2])
                {
                    if (entBytes[3] == 255)
                    {
                        this.txt.color = IpColorBroadcast;
                        this.targetGraphic.sprite = RecieverTypeBroadcast;
                        return;
                    }else if (meBytes[3]==entBytes[3])
                    {
                        this.txt.color = IpColorOk;
                        this.targetGraphic.sprite = RecieverTypeUnicast;
                        return;
                    }else
                    {
                        this.txt.color = IpColorSubmaskOk;
                        this.targetGraphic.sprite = RecieverTypeUnicast;
                        return;
                    }
                }
                else
                {
                    // A mismatch sets the error color but the loop goes on, so a later matching
                    // entry still decides the result.
                    if (entBytes[3] == 255)
                    {
                        this.txt.color = IpColorError;
                        this.targetGraphic.sprite = RecieverTypeBroadcast;
                    }else
                    {
                        this.txt.color = IpColorError;
                        this.targetGraphic.sprite = RecieverTypeUnicast;
                    }
                }
            }
        }else
        {
            this.txt.color = IpColorError;
            this.targetGraphic.sprite = RecieverTypeError;
        }
    }
}
