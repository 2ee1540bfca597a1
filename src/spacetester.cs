/*
 * Runs in edit mode as well as play mode to expose quaternions in the Inspector. These are this
 * rotation converted to NED and back, its relative rotation to other in both Unity and NED terms,
 * and a UnityInNED/NEDinUNITY round trip. With actor set, it also shows the first sensor's raw and
 * Unity quaternions and hipHERE, the raw one multiplied by Preeuler and converted.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

[ExecuteInEditMode]
public class spacetester : MonoBehaviour {

    public SmartsuitActor actor;
    public Transform other;
    
    public Quaternion ur;
    public Quaternion nedr;
    public Quaternion urfromned;
    public Quaternion or;
    public Quaternion nor;

    public Quaternion diff;
    public Quaternion diffned;

    
    public Quaternion inned;
    public Quaternion backinunity;

    public Quaternion hipNED;
    public Quaternion hipUNITY;
    public Quaternion hipHERE;

    public Vector3 Preeuler;
    public Vector3 PostEuler;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        ur = transform.rotation;
        nedr = ReferenceSpace.Unity2NED(ur);
        urfromned = ReferenceSpace.NED2Unity(nedr);
        or = other.rotation;
        nor = ReferenceSpace.Unity2NED(or);

        // diff satisfies ur * diff == or, the rotation from this object to other.
        diff = Quaternion.Inverse(ur) * or;
        diffned = Quaternion.Inverse(nedr) * nor;

        inned = ReferenceSpace.UnityInNED(ur);
        backinunity = ReferenceSpace.NEDinUNITY(inned);

        if(actor) {
            hipNED = actor.CurrentState.sensors[0].quaternion;
            hipUNITY = actor.CurrentState.sensors[0].UnityQuaternion;
            hipHERE = ReferenceSpace.NEDinUNITY(hipNED * Quaternion.Euler(Preeuler));

        }
	}
}
