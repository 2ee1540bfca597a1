/*
 * Records a suit actor's filtered skeleton frames into an exporter while the global clone flag is
 * on, and writes the file when playback finishes a loop or unloads. Start subscribes
 * Actor_OnNewFrame to the actor's OnAfterFilters event, so each filtered frame reaches
 * AddActorFrame. That method starts cloning through the base class on first use and turns playback
 * time into fixed-rate keys. CreateExporter picks the target skeleton and may rename its root for
 * the export; OnExportBegin restores the saved name before the base class writes the file.
 */
using DefaultNamespace;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Exporters;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
// ReSharper disable RedundantNameQualifier

namespace Jalvorix.Smartsuit.Studio
{
    public class CloneActor : CloneEntity
    {
        public enum ExportType
        {
            ET_FBX = 0,
            ET_BVH,
            ET_CSV,
            ET_C3D,
            ET_CSV_POSE_PREDICTOR,
            ET_RAW_CSV,
            /// <summary>
            /// Alias of ET_CSV (value 2), so it compares equal to ET_CSV everywhere.
            /// </summary>
            CSV = ET_CSV,
        }

        [Header("CSV Values")] [SerializeField] protected BoolReference usePosition;
        [SerializeField] protected BoolReference useVelocity;
        [SerializeField] protected BoolReference useAngularVelocity;
        [SerializeField] protected BoolReference useAcceleration;
        [SerializeField] protected BoolReference useAngularAcceleration;

        [SerializeField] protected DataSourceExportTargetOption skeletonOptions;

        [Header("FBX Export Values")]
        [SerializeField]
        protected BoolReference exportMesh;

        protected string rootName;
        protected int frameCount = 0;
        protected FPSExportRule fpsRule;
        protected FPSExportRule fpsFaceRule;

        protected SmartsuitStudioActor actor;
        protected SkeletonRig targetSkeletonRig;

        protected SkinnedMeshRenderer targetSkinnedMesh;

        protected override void Start()
        {
            base.Start();
            actor = this.GetComponentInParentPerformance<SmartsuitStudioActor>();
            actor.OnAfterFilters += Actor_OnNewFrame;
            // Either event writes the file when a clone is in progress; otherwise FinishExport
            // does nothing.
            RawPlayback.OnFinishLoop += FinishExport;
            RawPlayback.OnFileUnload += FinishExport;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (actor != null)
            {
                actor.OnAfterFilters -= Actor_OnNewFrame;
            }

            RawPlayback.OnFinishLoop -= FinishExport;
            RawPlayback.OnFileUnload -= FinishExport;
        }

        protected override IExporter CreateExporter()
        {
            // Both rules run at the configured fps and start one frame in, FirstKeyOffset being
            // 1/fps, about 0.0333 s at 30 fps.
            fpsRule = new FPSExportRule(fps: CloneExportOptions.bvhFps, CloneEntity.FirstKeyOffset);
            fpsFaceRule = new FPSExportRule(fps: CloneExportOptions.bvhFps, CloneEntity.FirstKeyOffset);

            frameCount = 0;

            var tPersonality = GetTargetPersonality();
            if (tPersonality == null)
            {
                return null;
            }

            targetSkeletonRig = tPersonality;
            if (tPersonality.Geometry != null)
            {
                targetSkinnedMesh = tPersonality.Geometry.GetComponent<SkinnedMeshRenderer>();
            }

            // Saved before the optional rename below so that OnExportBegin can put the original
            // root name back.
            rootName = targetSkeletonRig.Root.name;

            var targetOptions = skeletonOptions.GetTargetOptions(CloneExportOptions.skeletonTarget);
            // Renames the live root transform only when the chosen target enables a root and gives
            // it a non-empty name.
            if (targetOptions.useRoot && !string.IsNullOrEmpty(targetOptions.rootName))
            {
                targetSkeletonRig.Root.name = targetOptions.rootName;
            }

            return CloneExportOptions.CreateExporter(targetSkeletonRig,
                new CSVOptions(usePosition, useVelocity, useAngularVelocity, useAcceleration, useAngularAcceleration),
                CloneExportOptions.exportType == ExportType.ET_BVH);
        }

        protected override void InitializeExporter()
        {
            exporter.Clone();
            exporter.AddKeysTPose();
            if (exportMesh.Value && targetSkinnedMesh != null)
            {
                exporter.AddSkinnedMesh(targetSkinnedMesh.transform.name, targetSkinnedMesh);
            }
        }

        protected override string GetEntityName()
        {
            return CloneExportOptions.skeletonTarget.ToString() + "_" + actor.HubIDSanitized;
        }

        protected override void OnExportBegin()
        {
            targetSkeletonRig.Root.name = rootName;
        }

        protected override bool IsValidToExport() => true;
        
        private void Actor_OnNewFrame(ref Frame hub)
        {
            AddActorFrame(hub.state.playbackTime);
        }

        /// <summary>
        /// Maps playback time onto an export timeline that starts at the first frame seen. At 30
        /// fps, a first time of 5.0 sets startTimestamp and a later 5.5 gives diffTime 0.5. If
        /// fpsRule accepts it with FixedTime 0.5, the key goes in at (0.5 + 0.0333) * 1000 ≈ 533 ms
        /// with index frameCount - 1.
        /// </summary>
        protected void AddActorFrame(float time)
        {
	        // This could start cloning.
	        if (CloneExportOptions._Cloning && !isCloning)
	        {
		        StartCloning();
	        }

	        // Avoid the first unaligned frames
	        if (startTimestamp < 0)
	        {
		        startTimestamp = time;
	        }

	        var diffTime = time - startTimestamp + timestampOffset;

	        // Avoid time reset (bug after parsing a huge file)
	        if (previousTime > diffTime)
	        {
		        timestampOffset += Mathf.Abs(previousTime - diffTime);
		        diffTime = time - startTimestamp + timestampOffset;
	        }

	        previousTime = diffTime;

	        // Timing is tracked even when not cloning, but StartCloning resets it when a clone
	        // begins.
	        if (!isCloning)
	        {
		        return;
	        }

	        var frame = fpsRule.EvaluateTime(diffTime);

	        if (frame.IsValid)
	        {
		        frameCount++;
		        exporter.AddKeys((frame.FixedTime + CloneEntity.FirstKeyOffset) * 1000f, frameCount - 1);
	        }
        }

        /// <summary>
        /// For THIS_ACTOR it uses this object's own Personality; otherwise it asks the actor's
        /// ActorPersonalities child for the target. It logs and returns null when none is found.
        /// </summary>
        private Personality GetTargetPersonality()
        {
            Personality tPersonality;
            if (CloneExportOptions.skeletonTarget == SkeletonTarget.THIS_ACTOR)
            {
                tPersonality = this.GetComponentPerformance<Personality>();
            }
            else
            {
                tPersonality = actor.GetComponentInChildrenPerformance<ActorPersonalities>()
                    .GetPersonalityByTarget(CloneExportOptions.skeletonTarget);
            }

            // Returns null here, and CreateExporter then returns no exporter.
            if (tPersonality == null)
            {
                Debug.LogError("Failed to find personality for : " + CloneExportOptions.skeletonTarget);
                return null;
            }

            Debug.Log("<color=yellow>Initializing cloning with personality " + tPersonality.name + "</color>");
            return tPersonality;
        }

        protected virtual global::Studio.Scripts.Definitions.Face.Face GetBinFace()
        {
            // Gives the BinFace of the Bin that parents the rig's actor, or null when the rig is
            // not a Personality, has no actor, or that parent is not a Bin.
            return(targetSkeletonRig as Personality)?.Actor?.Parent is Bin bin ? bin.BinFace: null;
        }
    }
}
