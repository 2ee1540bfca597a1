/*
 * Adds secondary motion to a joint. A spring trails a point Length along Axis from the bone. Each
 * LateUpdate the bone turns from its stored rest rotation toward that lagging point, by at most
 * AngleLimit degrees. The rest rotation is restored before measuring, so rotation never builds up
 * across frames. The bone needs a parent, because the look and up directions are converted into
 * the parent's space.
 */
using UnityEngine;
using UnityEngine.Events;


public class SpringBoneKlok : MonoBehaviour
{

    /// <summary>
    ///  //bone is secondary motion for joint bone in chain
    /// </summary>
    public SmoothingSpring spring;

    public Vector3 Axis = Vector3.forward;
    public float Length = 1f;
    public float AngleLimit = 90f;

    Quaternion storedRotation;
    void Awake()
    {
        if(spring == null)
        {
            spring = new SmoothingSpring();
        }
        storedRotation = transform.localRotation;
        spring.Teleport(transform.TransformPoint(Axis * Length));
    }
    private void LateUpdate()
    {
        transform.localRotation = storedRotation;

        //get worldspace dir;
        Vector3 perpendicularupVector = transform.up;
        // Axis is taken in the bone's local space, matching the point placed in Awake.
        Vector3 aimpos = transform.TransformPoint(Axis * Length);

        // Capping at Length keeps the trailing point within one bone length of the aim point.
        Vector3 targetpos = spring.MoveTowards(aimpos, Length);

        // Directions are expressed in the parent's space because localRotation is relative to the
        // parent.
        Vector3 lookDir = transform.parent.InverseTransformVector(targetpos - transform.position);
        Vector3 upDir = transform.parent.InverseTransformVector(perpendicularupVector);

        // RotateTowards caps the swing: with AngleLimit 90 the bone never turns more than 90
        // degrees from its rest rotation.
        transform.localRotation = Quaternion.RotateTowards(storedRotation,Quaternion.LookRotation(lookDir, upDir), AngleLimit);

        Debug.DrawLine(aimpos, transform.position, Color.yellow*0.5f);
        Debug.DrawLine(aimpos, targetpos, Color.yellow);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;

        if ( Application.isPlaying)
        {
            // In play mode the ray shows the rest direction, since the live rotation swings.
            Gizmos.DrawRay(transform.position, transform.parent.rotation * storedRotation * Vector3.forward * Length);
        }
        else
        {
            //inspector
            Gizmos.DrawRay(transform.position, transform.forward * Length);

            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one * Length);
            // The edit-mode fan has ten segments sweeping from -AngleLimit to +AngleLimit about
            // local up, drawn in a bone frame scaled by Length and closed by two edge lines.
            for (int i = 0; i < 10; i++)
            {
                Vector3 start = Quaternion.AngleAxis(Mathf.Lerp(-AngleLimit, AngleLimit, 0.1f * i), Vector3.up) * Vector3.forward;
                Vector3 end = Quaternion.AngleAxis(Mathf.Lerp(-AngleLimit, AngleLimit, 0.1f * (i + 1)), Vector3.up) * Vector3.forward;
                Gizmos.DrawLine(start, end);
                if (i == 0)
                    Gizmos.DrawLine(Vector3.zero, start);
                else if (i == 9)
                    Gizmos.DrawLine(Vector3.zero, end);

            }
        }
    }
}
