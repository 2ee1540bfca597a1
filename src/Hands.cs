/*
 * Applies finger poses to two hands. Awake collects every descendant transform of each hand root,
 * and pose assets are later applied to those arrays. On each enable both hands take DefaultPose.
 * Poses are found by a case-insensitive substring match on the asset name, and a name with no
 * match leaves the hand unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Studio.Scripts.Definitions.Performance;

public class Hands : MonoBehaviour, IHandActivator
{

    public Transform LeftHand, RightHand;
    Transform[] leftfingers, rightfingers;


    /// <summary>
    /// Source files for poses
    /// </summary>
    public PoseAsset[] leftposes, rightposes;


    public string DefaultPose = "Straight";


    public Transform LeftAnchor;
    public Transform RightAnchor;

    public Transform GetLeftAnchor()
    {
        return LeftAnchor;
    }

    public Transform GetRightAnchor()
    {
        return RightAnchor;
    }

    //returns an array of all of this transform's children
    Transform[] getChildren(Transform parent)
    {
        List<Transform> result = new List<Transform>();
        parent.GetComponentsInChildrenPerformance(true, result);
        // Takes the root out so the array holds only descendants; Remove does nothing if the root
        // is absent.
        result.Remove(parent);
        return result.ToArray();
    }





    /// <summary>
    /// Awake runs before OnEnable, so the finger arrays exist before the default pose is applied.
    /// </summary>
    void Awake()
    {
        leftfingers = getChildren(LeftHand);
        rightfingers = getChildren(RightHand);
    }

    public void OnEnable()
    {
        SetLeftHandPose(DefaultPose);
        SetRightHandPose(DefaultPose);
    }

    //find a pose in a list of poses with a matching title
    int Indexwithname(PoseAsset[] list, string n)
    {
        for (int i = 0; i < list.Length; i++)
        {
            // The first match wins and null entries are skipped: with "Straight", an asset named
            // "LeftStraightHand" matches.
            if (list[i] != null && list[i].name.ToLower().Contains(n.ToLower()))
            {
                return i;
            }

        }

        return -1;
    }


    //set one hand to a default or preset pose
    public void SetLeftHandPose(string pose, float blend = 1)
    {
        int i = Indexwithname(leftposes, pose);
        // The lookup returns -1 when nothing matches, and the hand is then left as it is.
        if (i >= 0 && i < leftposes.Length)
            leftposes[i].setSelection(leftfingers, blend);
    }

    public void SetRightHandPose(string pose, float blend = 1)
    {
        int i = Indexwithname(rightposes, pose);
        if (i >= 0 && i < rightposes.Length)
            rightposes[i].setSelection(rightfingers, blend);
    }


}
