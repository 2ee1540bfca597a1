/*
 * Makes a picker follow one hand of a puppet. Start takes the hand bone chosen by limp and hangs a
 * link transform under it at linkOffset. Each Update can copy the puppet's colour for that hand
 * into the picker, then runs the base attach logic. It then eases Clench towards 1 or 0 to drive
 * the grip pose while a palette is nearly fully blended in. Without a puppet the component's own
 * transform serves as hand and link.
 */
using static Puppet;
using UnityEngine;
[RequireComponent(typeof(PoseBase))]
public class ColorHand : ColorPicker
{
    public MonoPuppet puppet;
    public int colorID = 0;
    public bool usePuppetColor = false;
    public Puppet.Limp limp;
    public bool inverse = false;
    public float Clench = 0;

    public Transform hand;
    Quaternion[] fingerRotations;
    public Vector3 linkOffset;

    public PoseBase handGripPose;

    void Reset()
    {
        linkGrip();
        color = Color.red;
    }
    void Awake()
    {
        linkGrip();
    }

    void linkGrip()
    {
        if (handGripPose != null)
        {
            handGripPose.setOrder(1000);
        }
    }

    protected override void Start()
    {
        base.Start();

        puppet = GetComponent<MonoPuppet>();

        if (puppet != null)
        {
            // limp is cast to an index into the puppet's Bones array.
            hand = puppet._puppet.Bones[(int)limp];
            if (limp == Limp.LeftHand)
            {
                // For the two hands the limb choice overrides any colorID set in the inspector:
                // left takes colour 0 and right takes colour 1.
                colorID = 0;
            }
            if (limp == Limp.RightHand)
            {
                colorID = 1;
            }
        }
        else
        {
            Debug.LogWarning("puppet missing");
            hand = transform;
        }

        if (m_link == null)
        {
            if (hand == null || hand == transform)
            {
                m_link = transform;
            }
            else
            {
                // A new child object carries the grab point, so the palette follows hand position
                // plus linkOffset in the hand's local space.
                GameObject blankObj = new GameObject("link");
                m_link = blankObj.transform;
                m_link.parent = hand;
                m_link.localPosition = linkOffset;
            }
        }
    }

    void Update()
    {

        if (puppet != null && colorID >= 0 && puppet._puppet.Colors.Length > colorID)
        {
            if (usePuppetColor)
            {
                setColor(puppet._puppet.Colors[colorID]);
            }
        }
        else
        {
            if (usePuppetColor)
            {
                Debug.Log("Bad color id or puppet");
                // Returning here skips base.Update, so no palette is attached or released while
                // the colour source is invalid.
                return;
            }
        }
        base.Update();

        // Clench moves by 10 per second: at 60 fps that is about 0.17 per frame, so it goes from 0
        // to 1 in about 0.1 s. It rises only while attached to a palette whose blend is above 0.9;
        // otherwise it falls.
        Clench = Mathf.Clamp01(Clench + (10 * Time.deltaTime * ((attach && pallete != null) && pallete.blend > 0.9 ? 1 : -1)));

        // blendPose is written only while Clench is positive.
        if (handGripPose != null && Clench > 0)
        {
            handGripPose.blendPose = Clench;
        }

        Color col = color;
        col.a = 1;
        Debug.DrawRay(m_link.position, Quaternion.AngleAxis(Hue , Vector3.forward) * Vector3.up * color.a   , Color.white);

    }

    void OnDrawGizmos()
    {
        if (hand)
        {
            // Previews the link point from the hand's position and rotation before Start has
            // created the link.
            Vector3 pos = hand.position + hand.rotation * linkOffset;
            Gizmos.DrawWireSphere(pos, 0.1f);
            Gizmos.DrawLine(pos, hand.position);
        }
    }
}
