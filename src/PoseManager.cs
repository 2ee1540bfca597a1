using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PoseManager : MonoBehaviour
{
    public Transform root;
    /// <summary>
    /// Kept sorted by order; the later entries blend on top of the earlier ones.
    /// </summary>
    public PoseBase[] Posers;          // are sorted by order
    Transform[] fingers;

    // setup fingers - can over run or be called externally
    private void Start()
    {
        if (root == null) 
        {
            root = transform;
        }

        var allfingers = new List<Transform>();
        root.GetComponentsInChildren(allfingers);
        // The root is left out so the poses never move the hand itself.
        allfingers.Remove(root);
        fingers = allfingers.ToArray();
    }

    public void setFingers(Transform[] transforms)
    {
        fingers = transforms;
    }

    // late applies each pose
    void LateUpdate()
    {
        // If Start has not yet filled the fingers, setSelection receives null and returns early.
        for(int i = 0; i < Posers.Length; i++)
        {
            // active in hierarchy rule applies
            if (Posers[i] != null && Posers[i].isActiveAndEnabled)
            {
                Posers[i].applyPose(ref fingers);
            }
        }
    }

    // add or remove this Pose from the list, removing and adding to ensure order is still enforced.
    public void inposelistadd(PoseBase pose, bool add)
    {
        // The list is rebuilt from the array, so Posers must not be null when this is called.
        List<PoseBase> poses = new List<PoseBase>(Posers);

        // A duplicate add is ignored. Sorting happens only when a new entry goes in.
        if (poses.Contains(pose))
        {
            if (add == false)
            {
                poses.Remove(pose);
            }
        }
        else
        {
            if (add == true)
            {
                poses.Add(pose);
                // OrderBy is stable, so poses with equal order keep the order they were registered
                // in.
                poses = poses.OrderBy(x => x.order).ToList();
            }
        }

        Posers = poses.ToArray();
    }

    // add a new singular pose e.g. when just added in new GO
    public void addPoseToMe(PoseBase pose)
    {
        inposelistadd(pose, true);
    }

    // inverse of above.
    public void removeMe(PoseBase pose)
    {
        inposelistadd(pose, false);
    }
}
