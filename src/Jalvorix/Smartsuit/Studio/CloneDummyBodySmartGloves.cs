/*
 * Records a smart-gloves dummy body as a clone actor and exports it. CreateExporter has to run
 * before recording. It resets the frame rules, takes the target rig's AnimatorCopyPoseGloves,
 * binds it to copyFromAnimator, puts the rig in T-pose, renames the root as the options ask,
 * caches the bin face and then builds the exporter. RecordFrame then copies the pose and adds a
 * frame, but only while the dummy body is live.
 */
using Jalvorix.Smartsuit.Studio.Exporters;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.SmartGloves.Shared;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CloneDummyBodySmartGloves : CloneActor
    {
        [SerializeField]
        private Animator copyFromAnimator;

        /// <summary>
        /// If left empty, the provider is found among the parents on first use and then cached.
        /// </summary>
        [SerializeField]
        private IHaveSmartGlovesDummyBody dummyBodyProvider;

        /// <summary>
        /// Set only when the dummy body's parent is a Bin; otherwise GetBinFace returns whatever
        /// value it already held.
        /// </summary>
        private Face binFace;
        private AnimatorCopyPoseGloves copyPoseGloves;

        protected override void OnExportBegin()
        {
            base.OnExportBegin();
            Debug.LogWarning("OnExportBegin", transform);
        }

        public void RecordFrame(float time)
        {
            // The != true test also skips the frame when the provider or the body is null.
            if (ResolveDummyBodyProvider()?.GetDummyBody()?.IsLive != true)
            {
                return;
            }

            // Stays null until CreateExporter runs, so before that the pose copy is skipped.
            copyPoseGloves?.Apply();

            AddActorFrame(time);
        }

        protected override IExporter CreateExporter()
        {
            fpsRule = new FPSExportRule(CloneExportOptions.bvhFps, CloneEntity.FirstKeyOffset);
            fpsFaceRule = new FPSExportRule(CloneExportOptions.bvhFps, CloneEntity.FirstKeyOffset);
            frameCount = 0;

            targetSkeletonRig = SkeletonRigPool.GetTarget(CloneExportOptions.skeletonTarget);
            // The target rig must carry this component, because it is used directly below.
            copyPoseGloves = targetSkeletonRig.GetComponent<AnimatorCopyPoseGloves>();

            copyPoseGloves.Initialize(copyFromAnimator);
            copyPoseGloves.AssumeTpose();

            // Stored before any renaming, so rootName keeps the rig's own root name.
            rootName = targetSkeletonRig.Root.name;
            var targetOptions = skeletonOptions.GetTargetOptions(CloneExportOptions.skeletonTarget);
            if (targetOptions.useRoot && !string.IsNullOrEmpty(targetOptions.rootName))
            {
                targetSkeletonRig.Root.name = targetOptions.rootName;
            }

            if (ResolveDummyBodyProvider()?.GetDummyBody()?.Parent is Bin bin)
            {
                binFace = bin.BinFace;
            }

            return CloneExportOptions.CreateExporter(targetSkeletonRig, new CSVOptions((bool)usePosition, (bool)useVelocity, (bool)useAngularVelocity, (bool)useAcceleration, (bool)useAngularAcceleration), CloneExportOptions.exportType == CloneActor.ExportType.CSV);
        }

        protected override string GetEntityName()
        {
            return $"{CloneExportOptions.skeletonTarget}_SmartGloves";
        }

        protected override Face GetBinFace()
        {
            return binFace;
        }

        private IHaveSmartGlovesDummyBody ResolveDummyBodyProvider()
        {
            if (dummyBodyProvider == null)
            {
                dummyBodyProvider = GetComponentInParent<IHaveSmartGlovesDummyBody>();
            }

            return dummyBodyProvider;
        }
    }
}
