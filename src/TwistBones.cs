/*
 * Drives helper bones found by name under this transform. A name in the form type:target:percent,
 * split on splitChar, marks a bone whose type contains "twist" or "orient", names the target bone
 * and gives a weight in percent. Start parses these once into parallel arrays, and LateUpdate
 * blends each bone's world rotation from its parent's toward its target's.
 */
using System;
using UnityEngine;

public class TwistBones : MonoBehaviour
{
    [SerializeField]
    char splitChar = ':';

    Transform[] twisters;
    Transform[] targets;
    float[] weights;
    bool[] twistType;

    private void Start()
    {
        Transform[] allObjects = this.transform.GetComponentsInChildren<Transform>();
        Transform[] tempObjects = new Transform[allObjects.Length];
        int tempCount = 0;
        for (int i = 0; i < allObjects.Length; i++)
        {
            // Only the first segment is checked, ignoring case, so a target name that contains
            // "twist" doesn't select a bone.
            string nameLower = allObjects[i].name.Split(splitChar)[0].ToString().ToLower();
            if (nameLower.Contains("twist") || nameLower.Contains("orient"))
            {

                tempObjects[tempCount] = allObjects[i];
                tempCount++;
            }
        }

        // With no matches the component disables itself, and LateUpdate never runs on the unset
        // arrays.
        if (tempCount > 0)
        {
            twisters = new Transform[tempCount];
            targets = new Transform[tempCount];
            weights = new float[tempCount];
            twistType = new bool[tempCount];
            for (int i = 0; i < tempCount; i++)
            {
                if (tempObjects[i] != null)
                {
                    string[] properties = tempObjects[i].name.Split(splitChar);
                    // Names that don't split into exactly three parts leave their slot null, and
                    // LateUpdate skips it.
                    if (properties.Length == 3)
                    {
                        twisters[i] = tempObjects[i];
                        for (int j = 0; j < allObjects.Length; j++)
                        {
                            // If several transforms share the target name, the last one found
                            // wins.
                            if (properties[1] == allObjects[j].name)
                            {
                                targets[i] = allObjects[j];
                            }
                        }
                        twistType[i] = properties[0].ToLower().Contains("twist");
                        // The percent becomes a weight clamped to 0 to 1. For example, "50" gives
                        // 0.5 and "150" gives 1. A non-numeric segment makes float.Parse throw.
                        weights[i] = Mathf.Clamp01
                        (float.Parse(properties[2]) /
                            100.0f);
                    }
                }
            }
        }
        else
        {
            this.enabled = false;
        }
    }

    /// <summary>
    /// Applies the smallest rotation that turns quat's forward onto axis, keeping as much of the
    /// original roll about that axis as the swing allows.
    /// </summary>
    public static Quaternion AlignForwardRotation(Quaternion quat, Vector3 axis) // maybe lerp
    {
        Vector3 orig_forward = quat*Vector3.forward;
        Vector3 match_axis = Vector3.Cross(orig_forward, axis);
        return Quaternion.AngleAxis(Vector3.Angle(orig_forward, axis), match_axis) * quat;
    }

    void LateUpdate()
    {
        for (int i = 0; i < twisters.Length; i++)
        {
            if (twisters[i] != null && targets[i] != null)
            {
                Transform parent = twisters[i].parent;
                if (twistType[i])
                {
                    // Twist mode re-aims the target's rotation along the parent's forward, so only
                    // its roll about that axis carries over, and then blends from the parent by
                    // the weight.
                    Quaternion targetRotationZ = TwistBones.AlignForwardRotation(targets[i].rotation, parent.forward);
           
                    twisters[i].rotation = Quaternion.Lerp(parent.rotation, targetRotationZ, weights[i]);
                }
                else
                {
                    // Orient mode blends the full target rotation, not just its twist.
                    twisters[i].rotation = Quaternion.Lerp(parent.rotation, targets[i].rotation, weights[i]);
                }
            }
        }
    }
}
