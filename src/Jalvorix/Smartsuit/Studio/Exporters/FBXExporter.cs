/*
 * Feeds a humanoid rig's keyframes, T-pose and skinned meshes into a CloneExporter, then writes
 * the result out through that exporter's ExportFBX. Init has to run before any other call because
 * it creates the exporter and collects the bone list. AddKeys, AddKeysTPose, Clone and
 * AddSkinnedMesh all pass that same list on. For rigs targeting Unreal, AddSkinnedMesh first poses
 * the real bones with T-pose positions and length-ratio scales taken from a throwaway replica
 * skeleton. It then hands over the mesh and puts the saved local transforms back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public class FBXExporter : LibraryExporter, IHumanoidExporter
    {
        /// <summary>
        /// Rig given to Init; it supplies the root, the Head and Hips bones and the T-pose values
        /// used by the other calls.
        /// </summary>
        protected SkeletonRig skeletonRig;
        /// <summary>
        /// Decides whether a skinned mesh is bound to the rig root or to the mesh's own root bone.
        /// </summary>
        private bool _useRoot;
        /// <summary>
        /// Bones collected by Init and handed unchanged to every keying, cloning and mesh call;
        /// each Init call appends to it rather than replacing it.
        /// </summary>
        private readonly List<TransformRelative> toExport = new List<TransformRelative>();

        public virtual ExporterType Target { get; }

        public override void CreateFace(string name, bool createParent)
        {
            // Anchors the face at the node named after the rig's Head bone transform.
            exporter.CreateHeadAtNode(skeletonRig.GetBoneTransform(HumanBodyBones.Head).name, name);
        }

        public virtual void Init(SkeletonRig skeletonRig, bool useRoot, float fps)
        {
            // The frame rate is fixed here, when the exporter is built.
            exporter = new global::CloneExporter(fps);
            this.skeletonRig = skeletonRig;
            Debug.Log(this.skeletonRig.Root.name);
            toExport.AddRange(skeletonRig.GetAllBonesTranformRelative(useRoot));
            Debug.Log("Will export " + toExport.Count + " bones");
            _useRoot = useRoot;
        }

        public virtual void AddKeys(float time, int frame)
        {
            // Passes the collected bones, the rig root and the Hips bone's name, with the
            // interpolation type set in CloneExportOptions.
            exporter.AddKeys(toExport, skeletonRig.Root, skeletonRig.GetBoneTransform(HumanBodyBones.Hips).name,
                time, CloneExportOptions.interpolationType);
        }


        public virtual void AddKeysTPose(float time)
        {
            // Keys the rig's stored T-pose rotation, position and scale maps instead of the live
            // bone transforms.
            exporter.AddKeys(toExport, skeletonRig.GetTPoseLocalRotation(), skeletonRig.GetTPoseLocalPosition(),
                skeletonRig.GetTPoseLocalScale(), 0, CloneExportOptions.interpolationType);
        }

        public virtual void AddSkinnedMesh(string fbxNode, SkinnedMeshRenderer skinnedMesh)
        {
            // Unity character rigs get no skinned mesh at all.
            if (skeletonRig.Target == SkeletonTarget.UnityCharacter)
                return;

            if (skeletonRig.Target == SkeletonTarget.UnrealCharacter)
            {
                // de-normalize scale
                StoreCurrentTransformation(toExport, out var previousPosition, out var previousRotation, out var previousScale);
                DenormalizeScale(toExport, skeletonRig);
                // The mesh is added while the bones hold the de-normalized pose, so that is the
                // pose in place during this call.
                exporter.AddSkinnedMesh(fbxNode, skinnedMesh, _useRoot ? skeletonRig.Root : skinnedMesh.rootBone);
                // Restores the saved local transforms so the live rig returns to the pose it had
                // before the mesh was added.
                ApplyStoredTransformation(toExport, previousPosition, previousRotation, previousScale);
                return;
            }

            exporter.AddSkinnedMesh(fbxNode, skinnedMesh, _useRoot ? skeletonRig.Root : skinnedMesh.rootBone);
        }

        /// <summary>
        /// Rewrites each exported bone's localPosition to its original T-pose value and its
        /// localScale to a uniform length ratio, working out both on a replica skeleton made of
        /// plain GameObjects. Every exported bone name must be a key in the three original T-pose
        /// maps. Every non-root bone's parent must itself be exported, or a lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private void DenormalizeScale(IList<TransformRelative> exportingBones, SkeletonRig skeletonRig)
        {
            var boneNameToPosition = skeletonRig.GetOriginalTPoseLocalPosition();
            var boneNameToRotation = skeletonRig.GetOriginalTPoseLocalRotation();
            var boneNameToScale = skeletonRig.GetOriginalTPoseLocalScale();
            // The replica hangs under this identity root, so the world and local coordinates of
            // its top bone coincide.
            var fakeRootObject = new GameObject("tmp_objectRoot");
            fakeRootObject.transform.position = Vector3.zero;
            fakeRootObject.transform.rotation = Quaternion.identity;
            fakeRootObject.transform.localScale = Vector3.one;
            // create a temporary map from the bone names to the bones:
            var nameToTransformMap = new Dictionary<string, TransformRelative>();
            Dictionary<Transform, GameObject> transformMap = new Dictionary<Transform, GameObject>();
            // The first pass only creates the dummies, so the second pass can parent a bone to its
            // parent's dummy whatever order the list is in.
            for (int i = 0; i < exportingBones.Count; i++)
            {
                var exportingTransform = exportingBones[i].transform;
                var newDummyGameObject = new GameObject(exportingTransform.name);
                nameToTransformMap[exportingTransform.name] = exportingBones[i];
                transformMap[exportingTransform] = newDummyGameObject;
            }

            // create a dummy replica skeleton:
            for (int i = 0; i < exportingBones.Count; i++)
            {
                var exportingTransform = exportingBones[i].transform;
                var objectInTPoseOrientation = transformMap[exportingTransform];
                // Bones flagged isRoot hang off the fake root; if there are several, GetChild(0)
                // below picks the first one parented.
                objectInTPoseOrientation.transform.parent = exportingBones[i].isRoot
                    ? fakeRootObject.transform
                    : transformMap[exportingTransform.parent].transform;
                objectInTPoseOrientation.transform.localPosition =
                    boneNameToPosition[objectInTPoseOrientation.transform.name];
                objectInTPoseOrientation.transform.localRotation =
                    boneNameToRotation[objectInTPoseOrientation.transform.name];
                objectInTPoseOrientation.transform.localScale = boneNameToScale[objectInTPoseOrientation.transform.name];
            }

            // The fake root's first child is taken as the replica's root bone and moved to the
            // real root's world position. Because the fake root sits at the origin with identity
            // rotation and unit scale, that world position also becomes its localPosition.
            var rootBone = fakeRootObject.transform.GetChild(0);
            rootBone.position = nameToTransformMap[rootBone.name].transform.position;
            RecursivelyDenormalizeScale(rootBone, nameToTransformMap);

            // apply the de-normalized scales to the actual model
            for (int i = 0; i < exportingBones.Count; i++)
            {
                var exportingTransform = exportingBones[i].transform;
                var boneInTPoseOrientation = transformMap[exportingTransform];
                // Only position and scale are copied; the real bones keep their own local
                // rotations.
                exportingTransform.localPosition = boneInTPoseOrientation.transform.localPosition;
                exportingTransform.localScale = boneInTPoseOrientation.transform.localScale;
            }

            // Destroying the fake root also removes every dummy parented under it; Unity carries
            // this out at the end of the current frame.
            Object.Destroy(fakeRootObject);
        }

        /// <summary>
        /// Snapshots local position, rotation and scale keyed by Transform, so a transform listed
        /// twice keeps a single entry.
        /// </summary>
        private void StoreCurrentTransformation(IEnumerable<TransformRelative> transforms,
            out Dictionary<Transform, Vector3> position,
            out Dictionary<Transform, Quaternion> rotation, out Dictionary<Transform, Vector3> scale)
        {
            position = new Dictionary<Transform, Vector3>();
            rotation = new Dictionary<Transform, Quaternion>();
            scale = new Dictionary<Transform, Vector3>();

            foreach (var trans in transforms)
            {
                position[trans.transform] = trans.transform.localPosition;
                rotation[trans.transform] = trans.transform.localRotation;
                scale[trans.transform] = trans.transform.localScale;
            }
        }

        /// <summary>
        /// Every transform passed here must have been stored by StoreCurrentTransformation, or the
        /// dictionary lookup throws.
        /// </summary>
        private void ApplyStoredTransformation(IEnumerable<TransformRelative> transforms,
            Dictionary<Transform, Vector3> position,
            Dictionary<Transform, Quaternion> rotation, Dictionary<Transform, Vector3> scale)
        {
            foreach (var trans in transforms)
            {
                trans.transform.localPosition = position[trans.transform];
                trans.transform.localRotation = rotation[trans.transform];
                trans.transform.localScale = scale[trans.transform];
            }
        }

        /// <summary>
        /// Gives each non-leaf replica bone a uniform scale equal to the real bone's distance to
        /// its first exported child divided by the replica's distance to its own first child. For
        /// example, a real distance of 0.6 against a replica distance of 0.4 gives a scale of 1.5.
        /// Leaf replica bones keep their T-pose scale, and the walk is depth-first over the
        /// replica, not over the real hierarchy.
        /// </summary>
        private void RecursivelyDenormalizeScale(Transform toScale,
            Dictionary<string, TransformRelative> nameToTransformMap)
        {
            if (toScale.childCount == 0)
                return;

            var actualBone = nameToTransformMap[toScale.name].transform;
            Transform actualChild = null;
            for (int i = 0; i < actualBone.childCount; i++)
            {
                var child = actualBone.GetChild(i);
                // The parent check skips a child whose name maps to a different exported bone
                // elsewhere, so only a direct exported child counts.
                if (nameToTransformMap.TryGetValue(child.name, out var childTransform) &&
                    childTransform.transform.parent == actualBone)
                {
                    actualChild = child;
                    break;
                }
            }

            // Distances are in world space, so scales already set on replica ancestors, and the
            // real rig's current pose, both feed into the ratio.
            var upVectorTPose = (toScale.GetChild(0).position - toScale.position);
            var upVectorActualPose = (actualChild.position - actualBone.position);
            var upDistanceTPose = upVectorTPose.magnitude;
            var upDistanceActualPose = upVectorActualPose.magnitude;
            var normalizationScalar = upDistanceActualPose / upDistanceTPose;
            toScale.localScale = new Vector3(normalizationScalar, normalizationScalar,
                normalizationScalar);

            // continue looping on the fake skeleton
            for (int i = 0; i < toScale.childCount; i++)
            {
                RecursivelyDenormalizeScale(toScale.GetChild(i), nameToTransformMap);
            }
        }

        public virtual void Clone()
        {
            exporter.Clone(toExport, skeletonRig.GetTPoseLocalRotation(), skeletonRig.GetTPoseLocalPosition(),
                skeletonRig.GetTPoseLocalScale());
        }

        public virtual void Export(string fullExportName)
        {
            // Every format setting comes from CloneExportOptions, and the version is passed as its
            // string form.
            exporter.ExportFBX(fullExportName, CloneExportOptions.version.ToString(), CloneExportOptions.useUnroll
                , CloneExportOptions.useKeyReducer, CloneExportOptions.useResample, 100, (int)CloneExportOptions.format);
        }

        public virtual void Dispose()
        {
            exporter.Destroy();
        }
    }
}
