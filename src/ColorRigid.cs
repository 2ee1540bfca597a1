/*
 * Lets a picker carry a physics object. On pickup the body turns kinematic and its pose is
 * recorded. While attached, Update lerps the object from that pose to the picker's Link over
 * snapTime, then follows the Link exactly. On drop, physics resumes with the Link's smoothed
 * velocity times velocityScale, so the object can be thrown.
 */
using static Puppet;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ColorRigid : Colorpalette
{
    public float snapTime = 0.1f;
    public override void pickup() //connect to object
    {
        GetComponent<Rigidbody>().isKinematic = true; //make rigid body kinematic

        // The start pose of the snap; blend 0 restarts the easing.
        pickpos = GetComponent<Rigidbody>().position;  
        pickrot = GetComponent<Rigidbody>().rotation;
        blend = 0;

        Debug.Log("pick");
    }
    public override void drop() //disconnect 
    {
        GetComponent<Rigidbody>().isKinematic = false; //make physical
        // Gives the released body the hand's recent motion.
        GetComponent<Rigidbody>().velocity = velocity * velocityScale;
        blend = 0;
    }

    void Start()
    {
        base.Start();
        if (!GetComponent<Rigidbody>())
        {
            gameObject.AddComponent<Rigidbody>();
        }
    }


    private Vector3 pickpos;
    private Quaternion pickrot;
    private Vector3 velocity;
    private Vector3 lastpos;

    public float velocityScale = 1f;

    void Update()
	{
        //velocity detection
        if (picker != null)
        {
            // Smooths the Link's per-frame velocity with factor deltaTime × 15, about 0.25 per
            // frame at 60 fps. Both this and lastpos update only while a picker is set.
            velocity = Vector3.Lerp(velocity, (picker.Link.position - lastpos) / Time.deltaTime, Time.deltaTime * 15);
            lastpos = picker.Link.position;
        }

        //do motion..
        if (attached)
        {
            if (blend < 1 && snapTime > 0)
            {
                // With snapTime 0.1 at 60 fps, blend grows by about 0.17 per frame and reaches 1
                // in about six frames.
                blend += (1.0f / snapTime) * Time.deltaTime;

                transform.position = Vector3.Lerp(pickpos, picker.Link.position, blend);
                transform.rotation = Quaternion.Lerp(pickrot, picker.Link.rotation, blend);
            }
            else
            {
                // After the snap, or when snapTime is 0 or less, the object is locked to the Link
                // every frame.
                transform.position = picker.Link.position;
                transform.rotation = picker.Link.rotation;
            }

            Debug.DrawRay(transform.position, velocity, Color.white);
        }
        else
        {
            Debug.DrawRay(transform.position, GetComponent<Rigidbody>().velocity, Color.red);
        }
    }
}
