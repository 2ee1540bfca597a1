/*
 * Records facial blend-shape values as keys while cloning, driven by RecordFrame calls that carry
 * a playback time. It gets the face from an IFaceProvider in its parents. Cloning starts through
 * the base class, either from PrepareForCloning or on the first frame after the global flag is
 * set. Only frames inside the playback region and not older than the last one are keyed, on a
 * general exporter for this transform with a single "face" channel.
 */
using DefaultNamespace;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Exporters;
using Studio.Scripts.Definitions.Face;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class CloneFace : CloneEntity
    {
        [SerializeField]
        private string suffix = "suffix";

        [SerializeField]
        private BoolReference _exportFaceFile = null;

        private FPSExportRule fpsRule;

        private IFaceProvider FaceProvider => this.GetComponentInParentPerformance<IFaceProvider>();

        float lastTime = -1;

        public void PrepareForCloning()
        {
            if (isCloning)
            {
                return;
            }

            lastTime = -1;
            StartCloning();
        }

        public void RecordFrame(float time)
        {
	        // This could start cloning.
	        if (CloneExportOptions._Cloning && !isCloning)
	        {
		        StartCloning();
	        }

	        if (!isCloning)
	        {
		        return;
	        }

	        if (RawPlayback.region != null)
	        {
		        if (RawPlayback.region.StartTime > time || RawPlayback.region.EndTime < time)
		        {
			        return;
		        }
	        }

	        // Frames earlier than the last accepted time are dropped; an equal time passes.
	        if (lastTime > time)
	        {
		        return;
	        }

            var currentTime = time;

            // Avoid the first unaligned frames
            if (startTimestamp < 0)
            {
	            startTimestamp = currentTime;
            }

            // Unlike CloneActor, the one-frame offset goes into diffTime here, so the first frame
            // gives diffTime equal to FirstKeyOffset.
            var diffTime = currentTime - startTimestamp + timestampOffset + FirstKeyOffset;

            // Avoid time reset (bug after parsing a huge file)
            if (previousTime > diffTime)
            {
	            timestampOffset += Mathf.Abs(previousTime - diffTime);
	            diffTime = currentTime - startTimestamp + timestampOffset + FirstKeyOffset;
            }

            previousTime = diffTime;

            if (!isCloning)
            {
	            return;
            }

            var frame = fpsRule.EvaluateTime(diffTime);

            if (frame.IsValid)
            {
                    // FixedTime is passed unscaled here, whereas the AddKeys callers multiply it
                    // by 1000.
                    AddFaceKeys(GetFace(), frame.FixedTime);
            }

            lastTime = currentTime;
        }

        protected override bool IsValidToExport()
        {
	        // A missing face counts as live, so a null face blocks export, as do a live face, a
	        // false _exportFaceFile, the C3D type and an inactive object.
	        if ((GetFace()?.IsLive ?? true)) return false;
	        if (!_exportFaceFile) return false;
            if (CloneExportOptions.exportType == CloneActor.ExportType.ET_C3D) return false;
	        if (!gameObject.activeSelf) return false;
	        
            return true;
        }

        protected override string GetEntityName()
        {
            return CloneExportOptions.hierarchy ? $"{suffix}_{GetFace()?.faceId??"Face"}" : suffix;
        }

        protected override void InitializeExporter()
        {
            exporter.CreateFace("face", true);
        }

        protected override IExporter CreateExporter()
        {
	        fpsRule = new FPSExportRule(fps: CloneExportOptions.bvhFps, CloneEntity.FirstKeyOffset);

	        return CloneExportOptions.CreateExporter(transform, 1);
        }

        private global::Studio.Scripts.Definitions.Face.Face GetFace()
        {
            return FaceProvider?.Face;
        }
    }
}
