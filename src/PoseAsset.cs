/*
 * A named bone pose asset: a flat array of name, local position and local rotation entries, plus
 * one anchor position. Poses are captured from a transform hierarchy and written back by matching
 * names, either fully or blended by a weight. Static helpers mirror a pose across the X axis and
 * swap left and right bone names, and Copy makes an independent duplicate.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "new Pose", menuName = "Pose Asset", order = 100)]
public class PoseAsset : ScriptableObject
{

    // store transforms hierarchy as lists of names, and rotations and positions
    // position used for anchors and potential blending
    // public, as serializable, assumes this is totaly public data and no processing needs to be applied.

    [System.Serializable]
    public struct rotatable
    {
        public string name;
        public Vector3 position;
        public Quaternion rotation;
    }

    [SerializeField]
    public Vector3 position;

    [SerializeField]
    public rotatable[] Bones;

    // get the index of a transform by name
    int findRotation(string n)
    {
        // This is a linear search by exact name. With duplicate names the first entry wins, and -1
        // means no match.
        for (int i = 0; i < Bones.Length; i++)
        {
            if (Bones[i].name == n)
                return i;
        }
        return -1;
    }

    // same as above, but bool says if found and out returns value
    public bool tryGetRotation(string transformname, out Quaternion rotation)
    {
        int i = findRotation(transformname);
        if (i == -1)
        {
            rotation = Quaternion.identity;
            return false;
        }
        rotation = Bones[i].rotation;
        return true;
    }
    public bool tryGetRotatable(string transformname, out rotatable pose)
    {
        int i = findRotation(transformname);
        if (i == -1)
        {
            pose = default(rotatable);
            return false;
        }
        pose = Bones[i];
        return true;
    }

    // get the rotation by name
    public Quaternion getRotation(string transformname)
    {
        // An unknown name makes findRotation return -1, so the array index throws. tryGetRotation
        // avoids this when the name may be missing.
        return Bones[findRotation(transformname)].rotation;
    }

    public void StoreHiearchy(Transform root)
    {
        // The result includes root itself as well as its descendants.
        Transform[] rottransforms = root.GetComponentsInChildren<Transform>();
        StoreSelection(rottransforms);
    }

    public void StoreSelection(Transform[] children)
    {
        // make list
        Bones = new rotatable[children.Length];

        for (int i = 0; i < children.Length; i++)
        {
            Bones[i].name = children[i].name;
            Bones[i].rotation = children[i].localRotation;
            Bones[i].position = children[i].localPosition;

            // The match ignores case. If several names contain "anchor" the last one wins, and if
            // none do, the earlier position value is kept.
            if (children[i].gameObject.name.ToLower().Contains("anchor"))
                position = children[i].localPosition;
        }
        Debug.Log("poseasset stored");
    }

    public void setSelection(Transform[] transforms)
    {
        rotatable pose;
        for (int i = 0; i < transforms.Length; i++)
        {
            // Transforms with no stored entry of the same name are left as they are.
            if (tryGetRotatable(transforms[i].name, out pose))
            {
                transforms[i].localRotation = pose.rotation;
                transforms[i].localPosition = pose.position;
            }
        }
    }

    public void setSelection(Transform[] transforms, float blend)
    {
        if(transforms == null)
        {
            return;
        }
        rotatable pose;
        for (int i = 0; i < transforms.Length; i++)
        {
            if (tryGetRotatable(transforms[i].name, out pose))
            {
                // Blend 0 keeps the current local pose and 1 snaps to the stored one. For example,
                // at 0.5 a stored x of 2 and a current x of 0 give 1.
                transforms[i].localRotation = Quaternion.Lerp(transforms[i].localRotation, pose.rotation, blend);
                transforms[i].localPosition = Vector3.Lerp(transforms[i].localPosition, pose.position, blend);
            }
        }
    }

    /// <summary>
    /// This mirrors a rotation across the plane whose normal is X. Forward and up are each
    /// reflected, which negates their x, and the rotation is rebuilt from them. For example,
    /// forward (1,0,0) becomes (-1,0,0).
    /// </summary>
    public static Quaternion reflectQuat(Quaternion quat)
    {
        Vector3 forward = quat * Vector3.forward;
        Vector3 up = quat * Vector3.up;

        Vector3 forwardRefl = Vector3.Reflect(forward, Vector3.right);

        Vector3 upRefl = Vector3.Reflect(up, Vector3.right);

        return Quaternion.LookRotation(forwardRefl, upRefl);
    }

    /// <summary>
    /// name convention handling - takes left and makes right
    /// may also handle right to left
    /// </summary>
    /// <param name="name">name string</param>
    /// <returns>new right name</returns>
    static public string nameFlip(string name)
    {
        // Only the first rule that matches is applied, in the order L_, R_, Left, Right, and
        // Replace swaps every copy of that token. For example, "Arm_L_01" becomes "Arm_R_01", but
        // "L_Right" becomes "R_Right".
        if (name.Contains("L_"))
            return name.Replace("L_", "R_");
        if (name.Contains("R_"))
            return name.Replace("R_", "L_");

         if (name.Contains("Left"))
            return name.Replace("Left", "Right");
        if (name.Contains("Right"))
            return name.Replace("Right", "Left");
        
        return name;
    }

    /// <summary>
    /// Fixes the refleciton orientation
    /// </summary>
    /// <param name="poseasset"></param>
    static public void flipOrientations(PoseAsset poseasset)
    {
        // The asset is changed in place. Rotations and positions are mirrored and names are
        // swapped, so run this on a Copy to keep the source.
        for (int i = 0; i < poseasset.Bones.Length; i++)
        {
            poseasset.Bones[i].rotation = reflectQuat(poseasset.Bones[i].rotation);
            poseasset.Bones[i].position.x = -poseasset.Bones[i].position.x;

            poseasset.Bones[i].name = nameFlip(poseasset.Bones[i].name);

        }
        // The anchor is mirrored too, so it stays on the same side as the bones.
        poseasset.position.x = -poseasset.position.x;
    }

    /// <summary>
    /// rotatable is a struct, so assigning each element copies it by value and the clone's array
    /// shares no entries with this one.
    /// </summary>
    public PoseAsset Copy()
    {
        PoseAsset clonePose = (PoseAsset)ScriptableObject.CreateInstance(typeof(PoseAsset));
        clonePose.name = name;
        clonePose.position = position;

        rotatable[] bones = new rotatable[Bones.Length];
        clonePose.Bones = bones;

        for(int i = 0; i < bones.Length; i++)
        {
            bones[i] = Bones[i];
        }

        return clonePose;
    }

}
