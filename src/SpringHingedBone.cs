/*
 * Spring bone that swings its up axis toward a lagging point. A spring trails a point Length along
 * transform.up. Each LateUpdate the bone turns from its stored rest rotation so that its up side
 * faces that point, by at most AngleLimit degrees. The look direction is the bone's forward, made
 * orthonormal to the spring direction. The rest rotation is restored first so nothing builds up,
 * and a parent transform is required.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpringHingedBone : MonoBehaviour
{
    public float Length = 1f;
    public float AngleLimit = 90f;
    /// <summary>
    ///  //bone is secondary motion for joint bone in chain
    /// </summary>
    public SmoothingSpring spring;

    Quaternion storedRotation;
    void Awake()
    {
        if(spring == null)
        {
            spring = new SmoothingSpring();
        }
        storedRotation = transform.localRotation;
        spring.Teleport(transform.TransformPoint(Vector3.up * Length));
    }
    private void LateUpdate()
    {
        transform.localRotation = storedRotation;

        //get worldspace dir;
        Vector3 perpendicularupVector = transform.forward;
        Vector3 aimpos = transform.position + transform.up * Length;

        Vector3 targetpos = spring.MoveTowards(aimpos, Length);

        Vector3 fw = targetpos - transform.position;

        float dist = fw.magnitude;
          // OrthoNormalize normalizes perpendicularupVector and turns fw into a unit vector
          // perpendicular to it.
          Vector3.OrthoNormalize(ref perpendicularupVector , ref fw);

        fw = Vector3.ClampMagnitude(fw, Length);
        Vector3 lookDir = transform.parent.InverseTransformVector(perpendicularupVector);
        // LookRotation puts forward along the orthonormalized forward and treats the sprung
        // direction as the up hint. The bone's up axis therefore follows the part of the spring
        // direction perpendicular to forward.
        Vector3 upDir = transform.parent.InverseTransformVector(targetpos - transform.position);



        // With AngleLimit 90, the result is never more than 90 degrees from the rest rotation.
        transform.localRotation = Quaternion.RotateTowards(storedRotation,Quaternion.LookRotation(lookDir, upDir), AngleLimit);

        Debug.DrawLine(aimpos, transform.position, Color.yellow*0.5f);
        Debug.DrawLine(aimpos, targetpos, Color.yellow);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;

        if ( Application.isPlaying)
        {
            // In play mode the ray shows the rest up direction rather than the swinging one.
            Gizmos.DrawRay(transform.position, transform.parent.rotation * storedRotation * Vector3.up * Length);
        }
        else
        {
            //inspector
            Gizmos.DrawRay(transform.position, transform.up * Length);

            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one * Length);
            // The edit-mode fan has ten segments from -AngleLimit to +AngleLimit about local
            // forward, drawn in a bone frame scaled by Length.
            for (int i = 0; i < 10; i++)
            {
                Vector3 start = Quaternion.AngleAxis(Mathf.Lerp(-AngleLimit, AngleLimit, 0.1f * i), Vector3.forward) * Vector3.up;
                Vector3 end = Quaternion.AngleAxis(Mathf.Lerp(-AngleLimit, AngleLimit, 0.1f * (i + 1)), Vector3.forward) * Vector3.up;
                Gizmos.DrawLine(start, end);
                if (i == 0)
                    Gizmos.DrawLine(Vector3.zero, start);
                else if (i == 9)
                    Gizmos.DrawLine(Vector3.zero, end);

            }
        }
    }
}
