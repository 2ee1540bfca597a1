using static Puppet;
using UnityEngine;
/// <summary>
/// Palette that, when taken by a ColorHand, makes the puppet's limp reach for that hand's link.
/// </summary>
public class ColorIK : Colorpalette
{
    public IKPuppet puppet;
    public Puppet.Limp limp;
    public float speed = 10;

    //picks up like others, but connects to a hand puppet if it is a palette
    public override void pickup()
    {
        Debug.Log(name + " picks " + picker.name);

        ColorHand hand = picker as ColorHand;
        if(hand != null)
        {
             puppet.setTarget(limp, hand.m_link, speed);
        }
        else
        {
            Debug.Log(picker.name + " is not a hand");
        }
    }

    //lets go, reset to null.
    public override void drop()
    {
        Debug.Log("drops");
        puppet.setTarget(limp, null, speed);
    }

    private void Update()
    {
        // blend moves toward 1 while attached and toward 0 otherwise at speed per second.
        blend = Mathf.Clamp01(blend + (Time.deltaTime * (attached ? speed : -speed)));
    }
}
