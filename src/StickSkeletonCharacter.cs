/*
 * Draws a stick-figure skeleton over a humanoid Animator. Start walks the transform hierarchy down
 * from the hips and stores one parent–child pair for each kept bone, tagged with its body side and
 * bone kind. Each LateUpdate turns every pair into a stretched bone matrix and a small knot
 * matrix, sizes them by kind and sorts them into left, right and center lists. The lists are drawn
 * instanced with three material copies tinted from the configuration, while head pairs draw the
 * head mesh on their own. The configuration must be Ready at Start, or the component disables
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class StickSkeletonCharacter : MonoBehaviour
{
    public Animator animator;
    public StickSkeletonConfiguration config;

    /// <summary>
    /// Filled only in Start by CreateBone and read every frame; pairs hold transform references, so
    /// they follow the animated pose, but the set of bones is not rebuilt afterwards.
    /// </summary>
    private List<TransformPair> pairs = new List<TransformPair>();

    /// <summary>
    /// Three copies of config.material, one per side, so each can carry its own color without
    /// changing the shared asset.
    /// </summary>
    private Material _mat;
    private Material _matleft;
    private Material _matright;

    private void Start()
    {
        //Load model's bones
        if (!config.Ready)
        {
            // A disabled behaviour gets no LateUpdate calls, so the still-null materials are never
            // used.
            enabled = false;
            return;
        }
        // Clearing first keeps an earlier run of Start from leaving duplicate pairs.
        pairs.Clear();
        _mat = new Material(config.material);
        _matleft = new Material(config.material);
        _matright = new Material(config.material);
        
        // Recursion starts at the humanoid hips; if the Animator has no hips mapping,
        // GetBoneTransform returns null and CreateBone throws.
        CreateBone(animator.GetBoneTransform(HumanBodyBones.Hips));
    }

    /// <summary>
    /// Returns false for null and for any name starting with "MCU", checked first so it wins;
    /// otherwise true for direct children of the head or either toe bone, or for any mapped
    /// humanoid bone.
    /// </summary>
    private bool IsHumanBone(Transform transform)
    {
        if (!transform)
        {
            return false;
        }
        if (transform.name.StartsWith("MCU"))
        {
            return false;
        }

        if (transform.parent == animator.GetBoneTransform(HumanBodyBones.Head) ||
            transform.parent == animator.GetBoneTransform(HumanBodyBones.LeftToes) ||
            transform.parent == animator.GetBoneTransform(HumanBodyBones.RightToes))
        {
            return true;
        }
        for (int i = 0; i < (int)HumanBodyBones.LastBone; i++)
        {
            if (transform == animator.GetBoneTransform((HumanBodyBones)i))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Name filters run first and drop a bone even if it has children; names with "Tip" or "Spine"
    /// are then kept even when childless; any other childless transform is dropped.
    /// </summary>
    private bool shouldBeIgnored(Transform transform)
    {
        string name = transform.name;
        if (transform.name.Contains("COM") || transform.name.Contains("IMU") ||
            name.Contains("ThirdFinger") || name.Contains("2ndToe") || name.Contains("Iliac"))
        {
            return true;
        }
        var t = GetEnum(transform);
        if (transform.name.Contains("Tip") || transform.name.Contains("Spine"))
        {
            return false;
        }
        if (transform.childCount == 0)
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Depth-first walk: each child that passes the filter adds a pair and is recursed into, so an
    /// ignored child's whole subtree is skipped.
    /// </summary>
    private void CreateBone(Transform parent)
    {
        if (!parent)
        {
            throw new UnityException("No character found");
        }

        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            var enumChild = GetEnum(child);
            var enumParent = GetEnum(parent);
            if (shouldBeIgnored(child))
            {
                continue;
            }
            // The side comes from the parent, so a pair's color follows the bone it starts at.
            pairs.Add(new TransformPair(parent, child, LateralMaterial(parent), true, this));

            CreateBone(child);
        }

    }

    /// <summary>
    /// Linear scan of every humanoid bone id; LastBone is returned as the "not a humanoid bone"
    /// marker.
    /// </summary>
    private HumanBodyBones GetEnum(Transform transform)
    {
        for (int i = 0; i < (int)HumanBodyBones.LastBone; i++)
        {
            if (transform == animator.GetBoneTransform((HumanBodyBones)i))
            {
                return (HumanBodyBones)i;
            }
        }
        return HumanBodyBones.LastBone;
    }

    private enum lateral
    {
        left = -1,
        center = 0,
        right = 1
    }
    /// <summary>
    /// Humanoid bones are sided by their enum name, e.g. LeftUpperArm gives left and Spine gives
    /// center; other transforms take the side from their parent's name.
    /// </summary>
    private lateral LateralMaterial(Transform transform)
    {
        var t = GetEnum(transform);
        if (t != HumanBodyBones.LastBone)
        {
            string name = t.ToString();
            if (name.Contains("Left"))
            {
                return lateral.left;
            }
            else if (name.Contains("Right"))
            {
                return lateral.right;
            }
            else
            {
                return lateral.center;
            }
        }
        else
        {
            if (transform.parent.name.Contains("Left"))
            {
                return lateral.left;
            }
            else if (transform.parent.name.Contains("Right"))
            {
                return lateral.right;
            }
            else
            {
                return lateral.center;
            }
        }
    }


    /// <summary>
    /// True for the listed left-side humanoid bones and for any direct child of the left toes.
    /// </summary>
    private bool IsLeft(Transform transform)
    {
        var list = new List<HumanBodyBones>
        {
            HumanBodyBones.LeftEye,
            HumanBodyBones.LeftFoot,
            HumanBodyBones.LeftHand,
            HumanBodyBones.LeftIndexDistal,
            HumanBodyBones.LeftIndexIntermediate,
            HumanBodyBones.LeftIndexProximal,
            HumanBodyBones.LeftLittleDistal,
            HumanBodyBones.LeftLittleIntermediate,
            HumanBodyBones.LeftLittleProximal,
            HumanBodyBones.LeftLowerArm,
            HumanBodyBones.LeftLowerLeg,
            HumanBodyBones.LeftMiddleDistal,
            HumanBodyBones.LeftMiddleIntermediate,
            HumanBodyBones.LeftMiddleProximal,
            HumanBodyBones.LeftRingDistal,
            HumanBodyBones.LeftRingIntermediate,
            HumanBodyBones.LeftRingProximal,
            HumanBodyBones.LeftShoulder,
            HumanBodyBones.LeftThumbDistal,
            HumanBodyBones.LeftThumbIntermediate,
            HumanBodyBones.LeftThumbProximal,
            HumanBodyBones.LeftToes,
            HumanBodyBones.LeftUpperArm,
            HumanBodyBones.LeftUpperLeg,
        };
        if (transform.parent == animator.GetBoneTransform(HumanBodyBones.LeftToes))
        {
            return true;
        }
        foreach (var bone in list)
        {
            if (transform == animator.GetBoneTransform(bone))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Covers all three segments of all five fingers on both hands; null gives false.
    /// </summary>
    private bool IsFingers(Transform transform)
    {
        if (!transform)
        {
            return false;
        }
        var list = new List<HumanBodyBones>
        {
            HumanBodyBones.LeftIndexDistal,
            HumanBodyBones.LeftIndexIntermediate,
            HumanBodyBones.LeftIndexProximal,
            HumanBodyBones.LeftLittleDistal,
            HumanBodyBones.LeftLittleIntermediate,
            HumanBodyBones.LeftLittleProximal,
            HumanBodyBones.LeftMiddleDistal,
            HumanBodyBones.LeftMiddleIntermediate,
            HumanBodyBones.LeftMiddleProximal,
            HumanBodyBones.LeftRingDistal,
            HumanBodyBones.LeftRingIntermediate,
            HumanBodyBones.LeftRingProximal,
            HumanBodyBones.LeftThumbDistal,
            HumanBodyBones.LeftThumbIntermediate,
            HumanBodyBones.LeftThumbProximal,
            HumanBodyBones.RightIndexDistal,
            HumanBodyBones.RightIndexIntermediate,
            HumanBodyBones.RightIndexProximal,
            HumanBodyBones.RightLittleDistal,
            HumanBodyBones.RightLittleIntermediate,
            HumanBodyBones.RightLittleProximal,
            HumanBodyBones.RightMiddleDistal,
            HumanBodyBones.RightMiddleIntermediate,
            HumanBodyBones.RightMiddleProximal,
            HumanBodyBones.RightRingDistal,
            HumanBodyBones.RightRingIntermediate,
            HumanBodyBones.RightRingProximal,
            HumanBodyBones.RightThumbDistal,
            HumanBodyBones.RightThumbIntermediate,
            HumanBodyBones.RightThumbProximal
        };
        foreach (var bone in list)
        {
            if (animator.GetBoneTransform(bone) == transform)
            {
                return true;
            }
        }
        return false;
    }
    private bool IsFoot(Transform transform)
    {
        return transform == animator.GetBoneTransform(HumanBodyBones.LeftFoot) ||
               transform == animator.GetBoneTransform(HumanBodyBones.RightFoot) ||
               transform == animator.GetBoneTransform(HumanBodyBones.LeftToes) ||
               transform == animator.GetBoneTransform(HumanBodyBones.RightToes);
    }
    private bool IsHand(Transform transform)
    {
        return transform == animator.GetBoneTransform(HumanBodyBones.LeftHand) ||
            transform == animator.GetBoneTransform(HumanBodyBones.RightHand);
    }
    private bool IsHead(Transform transform)
    {
        return transform == animator.GetBoneTransform(HumanBodyBones.Head);
    }
    /// <summary>
    /// Judged when the pair is built, so it reflects the hierarchy at Start.
    /// </summary>
    private bool IsTip(Transform transform)
    {
        return transform.childCount == 0;
    }
    /// <summary>
    /// Runs after animation has posed the bones, so the matrices use this frame's final positions;
    /// all six lists are rebuilt every frame.
    /// </summary>
    public void LateUpdate()
    {
        if (!config.Ready)
        {
            Debug.Log("not ready");
            return;
        }

        var leftMatrices = new List<Matrix4x4>();
        var rightMatrices = new List<Matrix4x4>();
        var centerMatrices = new List<Matrix4x4>();
        var leftKnotMatrices = new List<Matrix4x4>();
        var rightKnotMatrices = new List<Matrix4x4>();
        var centerKnotMatrices = new List<Matrix4x4>();

        // Only the center material re-copies the asset each frame; its color is set afterwards
        // because the copy would overwrite it, and the side materials only get their colors.
        _mat.CopyPropertiesFromMaterial(config.material);
        _mat.color = config.CenterColor;
        _matleft.color = config.LeftColor;
        _matright.color = config.RightColor;

        foreach (var pair in pairs)
        {
            bool isFinger = pair.isFinger;
            bool isHand = pair.isHand;
            bool isTip = pair.isTip;
            bool isHead = pair.isHead;
            // Later checks override earlier ones, so the head wins over the hand and the hand over
            // the foot; a hand-to-finger pair first gets 0.01 and 0.03, then the hand rule sets
            // 0.005 and 0.010.
            float boneRad = (isFinger || isTip) ? 0.01f : 0.02f;
            float knotRad = ((isFinger || isTip) && !isHand) ? 0.01f : 0.03f;
            if (pair.isFoot)
            {
                boneRad = 0.01f;
                knotRad = 0.025f;
            }
            if (pair.isHand)
            {
                boneRad = 0.005f;
                knotRad = 0.010f;
            }

            if (isHead)
            {
                boneRad = 0.03f;
                knotRad = 0.03f;
            }

            // The knot is halved relative to the bone; with knotBaseSize 1, a plain body pair ends
            // with bone 0.02 and knot 0.015.
            knotRad *= config.knotBaseSize / 2;
            boneRad *= config.knotBaseSize;

            // The head's matrix uses uniform scale equal to the pair's length, so the head mesh
            // grows with the head bone; the knot is a small uniform blob at the parent.
            var boneMat = pair.BoneMatrix(boneRad, true, isHead);
            var knotMat = pair.BoneMatrix(knotRad, false);

            if (pair.Lateral == lateral.left)
            {
                leftMatrices.Add(boneMat);
                leftKnotMatrices.Add(knotMat);
            }
            else if (pair.Lateral == lateral.right)
            {
                rightMatrices.Add(boneMat);
                rightKnotMatrices.Add(knotMat);
            }
            else
            {
                // The head mesh is drawn alone with DrawMesh, but its knot still joins the
                // instanced center knots.
                if (isHead)
                {
                    Graphics.DrawMesh(config.head, boneMat, _mat, 0);
                    centerKnotMatrices.Add(knotMat);   
                }
                else
                {
                    centerMatrices.Add(boneMat);
                    centerKnotMatrices.Add(knotMat);   
                }
            }
        }

        // DrawMeshInstanced accepts at most 1023 matrices per call and needs a material that
        // supports GPU instancing.
        Graphics.DrawMeshInstanced(config.bone, 0, _mat, centerMatrices);
        Graphics.DrawMeshInstanced(config.knot, 0, _mat, centerKnotMatrices);

        Graphics.DrawMeshInstanced(config.bone, 0, _matleft, leftMatrices);
        Graphics.DrawMeshInstanced(config.knot, 0, _matleft, leftKnotMatrices);

        Graphics.DrawMeshInstanced(config.bone, 0, _matright, rightMatrices);
        Graphics.DrawMeshInstanced(config.knot, 0, _matright, rightKnotMatrices);
    }

    /// <summary>
    /// Flags are computed once at construction, while positions are read live in BoneMatrix.
    /// </summary>
    private struct TransformPair
    {
        public Transform parent;
        public Transform child;
        /// <summary>
        /// The parent's local +Z in world space, scale included, used as the up hint for
        /// LookRotation.
        /// </summary>
        public Vector3 Forward
        {
            get
            {
                return parent.TransformVector(_forward);
            }
        }

        public bool isHand, isFinger, isTip, isHead, isFoot;


        public Vector3 _forward;
        public bool hasEnd;

        public lateral Lateral;

        public TransformPair(Transform parent, Transform child, lateral lat, bool hasEnd, StickSkeletonCharacter liner)
        {
            this.parent = parent;
            this.child = child;
            this.Lateral = lat;
            this.hasEnd = hasEnd;
            this._forward = Vector3.forward;
            // isFinger and isTip describe the child; isHand, isHead and isFoot describe the
            // parent.
            isFinger = liner.IsFingers(child);
            isHand = liner.IsHand(parent);
            isTip = liner.IsTip(child);
            isHead = liner.IsHead(parent);
            isFoot = liner.IsFoot(parent);
        }

        /// <summary>
        /// Places the mesh at the parent, points its +Z at the child and scales X and Y by radius,
        /// with Z set to the bone length for bones or to the radius for knots; e.g. parent at the
        /// origin, child at (0, 0.3, 0) and radius 0.02 give scale (0.02, 0.02, 0.3), or (0.3, 0.3,
        /// 0.3) when uniform.
        /// </summary>
        public Matrix4x4 BoneMatrix(float radius, bool bone = true, bool uniform = false)
        {
            var direction = child.position - parent.position;
            var forward = Forward;
            Quaternion rotation = Quaternion.LookRotation(direction, forward);
            var scaleVec = new Vector3(radius, radius, bone ? direction.magnitude : radius);
            return Matrix4x4.TRS(parent.position, rotation, uniform ? new Vector3(scaleVec.z, scaleVec.z, scaleVec.z) : scaleVec);
        }
    }
}
