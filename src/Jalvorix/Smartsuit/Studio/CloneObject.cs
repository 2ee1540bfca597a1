/*
 * Records a transform's motion into a general exporter from PlaybackData frames passed to
 * RecordFrame. Unlike the other clone components, RecordFrame never starts cloning:
 * PrepareForCloning must come first, and it resets the frame counter and logs only when cloning
 * really began. Frames become keys through the base class's start-time and rewind handling, with
 * one frame period added.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Exporters;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public sealed class CloneObject : CloneEntity
    {
        [SerializeField] private string suffix = "suffix";
        [SerializeField] private DataSourceVr playbackVrData = null;
        [SerializeField] private BoolReference _allowExport = null;
        private int frameCount = 0;
        private FPSExportRule fpsRule;

        float lastTime = -1;

        public void PrepareForCloning()
        {
            if (isCloning)
            {
                return;
            }

            frameCount = 0;
            StartCloning();

            if (isCloning)
            {
                Debug.Log("Start isCloning object " + suffix, transform);
            }

            lastTime = -1;
        }

        public void RecordFrame(PlaybackData playbackData)
        {
            if (!isCloning)
            {
                return;
            }

            // Frames older than the last recorded one are ignored; an equal time passes.
            if (lastTime > playbackData.Time)
            {
                return;
            }

            var currentTime = playbackData.Time;

            // Avoid the first unaligned frames
            if (startTimestamp < 0)
            {
                startTimestamp = currentTime;
            }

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
                frameCount++;
                // Key time is in milliseconds with a zero-based index; the one-frame offset is
                // already inside diffTime.
                exporter.AddKeys(frame.FixedTime * 1000f, frameCount - 1);
            }

            lastTime = currentTime;
        }

        protected override bool IsValidToExport()
        {
            // Export needs recorded VR data, _allowExport, a type other than C3D, and the global
            // flag.
            if (playbackVrData.Count == 0) return false;
            if (!_allowExport) return false;
            if (CloneExportOptions.exportType == CloneActor.ExportType.ET_C3D) return false;
            if (!CloneExportOptions._Cloning) return false;
            return true;
        }

        protected override string GetEntityName()
        {
            return suffix;
        }

        protected override IExporter CreateExporter()
        {
            fpsRule = new FPSExportRule(fps: CloneExportOptions.bvhFps, CloneEntity.FirstKeyOffset);

            // BVH uses depth 2; every other type uses depth 1.
            return CloneExportOptions.CreateExporter(transform, CloneExportOptions.exportType == CloneActor.ExportType.ET_BVH ? 2 : 1);
        }

        protected override void InitializeExporter()
        {
            exporter.Clone();
            exporter.AddKeysTPose();
        }
    }
}
