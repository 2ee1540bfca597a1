/*
 * Builds and caches the bone list of a humanoid rig and snapshots its rest pose. Initialize runs
 * once, from Start or from a caller. It collects the root and every humanoid bone the Animator
 * maps, then walks the hierarchy under the root to build parent-linked TransformRelative entries.
 * One frame later it records the local rotation, position and scale of every transform under the
 * root, keyed by name. ReStoreTPose can refresh that snapshot later, while the original copies
 * keep the first one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio
{
public class SkeletonRig : MonoBehaviour, IHaveBones
{
    /// <summary>
    /// Extra transforms kept in the relative bone list even though they aren't humanoid bones.
    /// </summary>
    public List<Transform> includeBone = new List<Transform>();
    public List<Transform> ignoreBones = new List<Transform>();

    [FormerlySerializedAs("target")]
    public SkeletonTarget Target;

    [SerializeField] private Animator animator = default;


    // values mappings
    protected Dictionary<string, Quaternion> tPoseLocalRotation = new Dictionary<string, Quaternion>();
    protected Dictionary<string, Vector3> tPoseLocationPosition = new Dictionary<string, Vector3>();
    protected Dictionary<string, Vector3> tPoseLocalScale = new Dictionary<string, Vector3>();
    /// <summary>
    /// Filled per transform name in StoreTPose: true when the transform is a humanoid bone or
    /// headTop.
    /// </summary>
    protected Dictionary<string, bool> isBone = new Dictionary<string, bool>();

    private List<TransformRelative> boneRelativeTransforms = new List<TransformRelative>();
    private List<Transform> boneTransforms = new List<Transform>();

    public Transform headTop;


    /// <summary>
    /// Filled only by StoreOriginalTPose, which runs once from the delayed snapshot.
    /// </summary>
    protected Dictionary<string, Vector3> originaltPoseLocationPosition = new Dictionary<string, Vector3>();
    protected Dictionary<string, Quaternion> originaltPoseLocalRotation = new Dictionary<string, Quaternion>();
    protected Dictionary<string, Vector3> originaltPoseLocalScale = new Dictionary<string, Vector3>();

    protected string rootName;


    private bool isInitialized = false;

    /// <summary>
    /// This is overidden in the child classes of theses skeleton rigs
    /// Which allows us to keep this class generic.
    /// 
    /// with this abstraction we should be able to select a different target skeleton at runtime.
    /// </summary>
    /// 
    protected virtual void Start()
    {
        Initialize();
    }


    public void Initialize()
    {
        // Repeat calls return at once, so the lists aren't filled twice.
        if (isInitialized)
            return;

        if (animator == null)
        {
            Debug.LogError("Animator is not assigned to SkeletonRig", this.transform);
        }

        // The root always comes first in boneTransforms, which is why the root-excluding getters
        // drop index 0.
        boneTransforms.Add(Root);

        var bone = (HumanBodyBones)0;
        foreach (HumanBodyBones humanBone in System.Enum.GetValues(typeof(HumanBodyBones)))
        {

            // Stops at LastBone, which marks the end of the enum rather than a bone; bones the
            // Animator has no transform for are skipped.
            if (humanBone == HumanBodyBones.LastBone)
                break;

            bone = humanBone;

            var t = GetBoneTransform(bone);

            if (t != null)
                boneTransforms.Add(t);
        }

        foreach (var _bone in new List<TransformRelative>(new HierarchyRelativeEnumerator(Root, ignoreBones)))
        {
            // A kept entry whose parent isn't itself a collected bone gets that parent added just
            // before it, so intermediate transforms stay in the chain.
            if (boneTransforms.Contains(_bone.transform) || includeBone.Contains(_bone.transform))
            {
                if (_bone.parent != null && !boneTransforms.Contains(_bone.parent.transform))
                {
                    boneRelativeTransforms.Add(_bone.parent);
                }

                boneRelativeTransforms.Add(_bone);
            }
        }

        // The T-pose snapshot waits one frame while isInitialized is set right away, so the pose
        // dictionaries stay empty until that frame has passed.
        StartCoroutine(DelayStoreRootTPoseIE());
        isInitialized = true;
    }

    public virtual Transform Root { get { return transform; } }

    public List<TransformRelative> GetAllBonesTranformRelative(bool includeRoot)
    {
        if (includeRoot)
            return boneRelativeTransforms;
        // Drops the root and makes a copy of the next entry the root, so the full list keeps
        // its own entry as it was.
        var temp = new List<TransformRelative>(boneRelativeTransforms);
        temp.RemoveAt(0);

        temp[0] = new TransformRelative { transform = temp[0].transform, boneType = temp[0].boneType };
        temp[0].parent = null;
        temp[0].isRoot = true;
        return temp;
    }

    public List<Transform> GetAllBonesTranform(bool includeRoot)
    {
        // Returns the internal list itself, so a caller that changes it changes the rig's list;
        // the other branch returns a copy without the root.
        if (includeRoot)
            return boneTransforms;

        var temp = new List<Transform>(boneTransforms);
        temp.RemoveAt(0);
        return temp;
    }

    public Transform GetBoneTransform(HumanBodyBones bone)
    {
        return animator.GetBoneTransform(bone);
    }

    public Transform Bone(HumanBodyBones bone)
    {
        return GetBoneTransform(bone);
    }

    public virtual Dictionary<string, Quaternion> GetTPoseLocalRotation()
    {
        return tPoseLocalRotation;
    }

    public virtual Dictionary<string, Vector3> GetTPoseLocalPosition()
    {
        return tPoseLocationPosition;
    }

    public virtual Dictionary<string, Vector3> GetTPoseLocalScale()
    {
        return tPoseLocalScale;
    }


    public virtual Dictionary<string, Vector3> GetOriginalTPoseLocalPosition()
    {
        return originaltPoseLocationPosition;
    }

    public virtual Dictionary<string, Quaternion> GetOriginalTPoseLocalRotation()
    {
        return originaltPoseLocalRotation;
    }

    public virtual Dictionary<string, Vector3> GetOriginalTPoseLocalScale()
    {
        return originaltPoseLocalScale;
    }

    private bool CheckIsBone(Transform trans)
    {
        for (int index = 0; index < (int)HumanBodyBones.LastBone; index++)
        {
            var humanBone = (HumanBodyBones)index;
            // Checks every humanoid bone slot, so storing a pose costs one Animator lookup per
            // slot for each transform under the root.
            if (animator.GetBoneTransform(humanBone) == trans)
            {
                return true;
            }
        }

        return headTop && trans == headTop;

    }




    public void ReStoreTPose()
    {
        // Clears first so that transforms renamed or removed since the last snapshot don't linger.
        tPoseLocalRotation.Clear();
        tPoseLocationPosition.Clear();
        tPoseLocalScale.Clear();
        isBone.Clear();

        rootName = Root.name;

        StoreTPose(Root);
    }

    /// <summary>
    /// Records every descendant by name, bones or not. Of two transforms with the same name, the
    /// later one is kept.
    /// </summary>
    private void StoreTPose(Transform trans)
    {
        // Local rotation is the rotation of the transform relative to its parent transform's rotation
        tPoseLocalRotation[trans.name] = trans.localRotation;

        // Local position is the position transform relative to the its parent transform's position
        tPoseLocationPosition[trans.name] = trans.localPosition;

        tPoseLocalScale[trans.name] = trans.localScale;

        isBone[trans.name] = CheckIsBone(trans);

        for (int i = 0; i < trans.childCount; i++)
        {
            StoreTPose(trans.GetChild(i));
        }



    }

    private void StoreOriginalTPose()
    {
        // These are new dictionaries copied from the current snapshot, so later ReStoreTPose calls
        // leave the originals intact.
        originaltPoseLocationPosition = new Dictionary<string, Vector3>(tPoseLocationPosition);
        originaltPoseLocalRotation = new Dictionary<string, Quaternion>(tPoseLocalRotation);
        originaltPoseLocalScale = new Dictionary<string, Vector3>(tPoseLocalScale);

    }

    IEnumerator DelayStoreRootTPoseIE()
    {
        yield return null;
        ReStoreTPose();
        StoreOriginalTPose();
    }
}
}
