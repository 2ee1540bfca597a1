/*
 * Places a marker for a suit actor and uses it to set the actor's suit transform. Zero sends the
 * marker position with a heading rotation that is shared by all markers through static fields. The
 * heading is computed from the first actor zeroed after a Clear, and later Zeros reuse it. Clear
 * sends an identity rotation, reads the transform back asynchronously and resets the shared flag.
 * CenterActor and ResetActor start a countdown that Update reduces every frame.
 */
using Jalvorix.Smartsuit;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
public class ZeroMarker : MonoBehaviour {

    public Color DefaultColor;

    public Renderer circle;
    public Renderer arrow;

    public SmartsuitActor actor;
    public float cooldown;

    /// <summary>
    /// Shared by every marker. While it is true, Zero reuses globalRotation instead of recomputing
    /// the heading.
    /// </summary>
    public static bool globalSet = false;

    public static Quaternion globalRotation;

    /// <summary>
    /// Static, so the choice between the actor's profile color and the default color applies to all
    /// markers.
    /// </summary>
    public static bool useActorColor;
    
    private float freezeactor;
    private Vector3 frozenpos;

    private Quaternion currentRotation;
    private Vector3 currentPosition;

    /// <summary>
    /// Zero is scheduled by its method name, so renaming Zero silently stops it from running. The
    /// countdown is twice the delay, for example 1.5 seconds gives 3.
    /// </summary>
    public void CenterActor(float delay) {

        freezeactor = delay * 2f;
        Invoke("Zero", delay);
    }

    /// <summary>
    /// Clears first, then records a point above the marker at the actor's hip height, computed by
    /// BodyModel from the actor's dimensions.
    /// </summary>
    public void ResetActor() {
        Clear();

        freezeactor = 6f;

        BodyModel model = new BodyModel();
        model.body = actor.dimensions;

        frozenpos = transform.position + Vector3.up * model.HipHeight;
        
    }

    public void Peak() {

    }

    /// <summary>
    /// Counts down by frame time and stops once the value reaches zero or drops slightly below it.
    /// </summary>
    void Update() {

        if(freezeactor > 0f) {
            freezeactor -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Activates the marker and places it count units along x, for example count 2 gives (2, 0, 0).
    /// </summary>
    public void SetActor(SmartsuitActor setactor, int count) {

        gameObject.SetActive(true);

        transform.position = Vector3.right * count;
        actor = setactor;
        UpdateColor(!useActorColor);
    }
    /// <summary>
    /// The primary marker sits at the origin and always uses the default color.
    /// </summary>
    public void SetPrimary() {
        UpdateColor(true);
        transform.position = Vector3.zero;
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// With reset set, or when the actor has no profile, the circle keeps or returns to the default
    /// color. Otherwise it takes the profile color with the default alpha.
    /// </summary>
    void UpdateColor(bool reset = false) {

        if(reset) {
            circle.material.color = DefaultColor;
            return;
        }

        if(actor.HasProfile) {
            var col = actor.dimensions.ProfileColor;
            col.a = DefaultColor.a;
            circle.material.color = col;
            Debug.Log(col);
        }
        else {
            Debug.Log(actor.name + " has no profile to pick color from.");
        }

    }

    /// <summary>
    /// Returns the inverse of the actor's yaw. The reference axis, forward crossed with up, is
    /// world -x, and its dot product gives the sign of the angle. For an actor facing +x, the angle
    /// is 90 and the dot is -1, so the result is -90 degrees about up, which turns +x back onto +z.
    /// An actor facing -z gets 180, because Mathf.Sign(0) is 1.
    /// </summary>
    Quaternion Forward() {

        if(actor == null) {
            return Quaternion.identity;
        }

        Vector3 actorForward = actor.Forward();

        Vector3 normal = Vector3.forward;

        Vector3 reference = Vector3.Cross(normal, Vector3.up);

        float signed = Vector3.Angle(actorForward, normal) * Mathf.Sign(Vector3.Dot(actorForward, reference));

        return Quaternion.AngleAxis(signed, Vector3.up);

    }

    /// <summary>
    /// Sends the marker position with no rotation. Success stores the returned pose in
    /// currentRotation and currentPosition; failure only logs. Resetting globalSet makes the next
    /// Zero compute a new shared heading.
    /// </summary>
    void Clear() {
        if(actor == null) {
            return;
        }

        actor.SetSmartsuitTransform(transform.position, Quaternion.identity);

        actor.GetSmartsuitTransform((result) =>
        {

            Debug.Log("Got rotation and position: " + result.Rotation + " _ " + result.Position);

            currentRotation = result.Rotation;
            currentPosition = result.Position;

        }, () =>
        {
            Debug.Log("it failed.");

        });

        globalSet = false;

        UpdateColor(!useActorColor);
    }

    /// <summary>
    /// Called by name through Invoke from CenterActor.
    /// </summary>
    void Zero() {

        if(actor == null) {
            return;
        }

        if(!globalSet) {
            globalRotation = Forward();
            globalSet = true;
        }

        actor.SetSmartsuitTransform(transform.position, globalRotation);
    }
}
}
