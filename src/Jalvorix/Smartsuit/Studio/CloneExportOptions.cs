/*
 * Keeps the global export settings as statics and starts and ends an export run. Awake stores the
 * scene instance in _instance. The static properties hierarchy, bvhFps, version and skeletonTarget
 * read that instance's serialized variables, so they need an awakened instance in the scene.
 * StartCloning sets the export type and region, raises the static _Cloning flag that the clone
 * components poll, stops playbacks and starts fast-forward playback. The next end of a playback
 * loop clears the flag and raises OnFinishExport. The two CreateExporter overloads map the export
 * type to a humanoid exporter or a general exporter.
 */
using DefaultNamespace;
using Jalvorix.Smartsuit.Studio.Exporters;
using NorreNix;
using UnityEngine;

// ReSharper disable RedundantNameQualifier

namespace Jalvorix.Smartsuit.Studio
{
    public class CloneExportOptions : MonoBehaviour
    {
        public delegate void OnExportEvent();

        /// <summary>
        /// Raised when a run starts, and when the first loop end after it clears _Cloning.
        /// </summary>
        public static OnExportEvent OnStartExport;
        public static OnExportEvent OnFinishExport;

        public static int interpolationType = 1;
        public static bool useKeyReducer = false;
        public static bool useUnroll = false;
        public static bool useResample = false;
        public static bool onlyBones = false;
        public static string filename = "export";
        public static CloneExporter.FBXFileFormat format = CloneExporter.FBXFileFormat.Binary;
        public static CloneActor.ExportType exportType = CloneActor.ExportType.ET_FBX;
        /// <summary>
        /// Global switch read by CloneEntity.StartCloning and by the clone components' frame
        /// handlers.
        /// </summary>
        public static bool _Cloning = false;
        public static float startTimestamp = -10;
        public static float timestampOffset = 0;
        public static float previousTime = 0;

        public ProjectFileReference currentProjectFile;

        [SerializeField] private BoolVariable _hierarchy;
        [SerializeField] private IntVariable _skeletonTarget;
        [SerializeField] private IntVariable _version;
        [SerializeField] private FloatVariable _fps;
        private static CloneExportOptions _instance;

        [SerializeField] private DataSourceExportTargetOption skeletonOptions;

        /// <summary>
        /// Set by StartCloning; when not null, its name is appended to each export path.
        /// </summary>
        public static RecRegion region;

        public static bool hierarchy => _instance._hierarchy.Value;
        public static float bvhFps => _instance._fps.Value;
        public static CloneExporter.FBXFileVersion version => (CloneExporter.FBXFileVersion) _instance._version.Value;

        /// <summary>
        /// Maps the serialized integer index to a SkeletonTarget through skeletonOptions.
        /// </summary>
        public static SkeletonTarget skeletonTarget => _instance.skeletonOptions.GetTarget(_instance._skeletonTarget.Value);

        /// <summary>
        /// Builds a humanoid exporter for a skeleton rig. Only FBX follows the target's useRoot
        /// option; every other type passes true for that argument. Each type reads the fps variable
        /// directly, and any type not listed throws a UnityException.
        /// </summary>
        public static IExporter CreateExporter(SkeletonRig skeletonRig, CSVOptions csvOptions, bool forBvh)
        {
            Debug.LogError(" - - - " + exportType);
            // The target options come from the first CloneExportOptions found in the scene, not
            // from _instance.
            var targetOptions = FindObjectOfType<CloneExportOptions>().skeletonOptions.GetTargetOptions(skeletonTarget);


            switch (exportType)
            {
                case CloneActor.ExportType.ET_FBX:
                    return ExporterFactory.CreateHumanoidExporter(ExporterType.HumanoidFBX,
                        skeletonRig,
                        targetOptions.useRoot,
                        _instance._fps.Value,
                        csvOptions);
                case CloneActor.ExportType.ET_BVH:
                    return ExporterFactory.CreateHumanoidExporter(ExporterType.HumanoidBVH,
                        skeletonRig,
                        true,
                        _instance._fps.Value,
                        csvOptions);
                case CloneActor.ExportType.ET_CSV:
                    return ExporterFactory.CreateHumanoidExporter(ExporterType.HumanoidCSV,
                        skeletonRig,
                        true,
                        _instance._fps.Value,
                        csvOptions);
                case CloneActor.ExportType.ET_C3D:
                    return ExporterFactory.CreateHumanoidExporter(ExporterType.HumanoidC3D,
                        skeletonRig,
                        true,
                        _instance._fps.Value,
                        csvOptions);
                case CloneActor.ExportType.ET_CSV_POSE_PREDICTOR:
                    return ExporterFactory.CreateHumanoidExporter(ExporterType.HumanoidPoseML,
                        skeletonRig,
                        true,
                        _instance._fps.Value,
                        csvOptions);
                case CloneActor.ExportType.ET_RAW_CSV:
                    return ExporterFactory.CreateHumanoidExporter(ExporterType.HumanoidRAW,
                        skeletonRig,
                        true,
                        _instance._fps.Value,
                        csvOptions);
                default:
                    throw new UnityException("No suitable exporter found");
            }
        }

        /// <summary>
        /// Builds a general exporter for a transform, passing depth to the factory; CloneFace
        /// passes 1, and CloneObject passes 2 for BVH. Only FBX, BVH, CSV and C3D are handled, so
        /// the pose predictor and raw CSV types throw.
        /// </summary>
        public static IExporter CreateExporter(Transform target, int depth)
        {
            switch (exportType)
            {
                case CloneActor.ExportType.ET_FBX:
                    return ExporterFactory.CreateGeneralExporter(ExporterType.GeneralFBX,
                        target,
                        depth,
                        _instance._fps.Value);
                case CloneActor.ExportType.ET_BVH:
                    return ExporterFactory.CreateGeneralExporter(ExporterType.GeneralBVH,
                        target,
                        depth,
                        _instance._fps.Value);
                case CloneActor.ExportType.ET_CSV:
                    return ExporterFactory.CreateGeneralExporter(ExporterType.GeneralCSV,
                        target,
                        depth,
                        _instance._fps.Value);
                case CloneActor.ExportType.ET_C3D:
                    return ExporterFactory.CreateGeneralExporter(ExporterType.GeneralC3D,
                        target,
                        depth,
                        _instance._fps.Value);
                default:
                    throw new UnityException("No suitable exporter found");
            }
        }

        public static void StartCloning(CloneActor.ExportType exportType, RecRegion region)
        {
            CloneExportOptions.region = region;
            CloneExportOptions.exportType = exportType;

            startTimestamp = -10;
            timestampOffset = 0;
            previousTime = 0;

            // Once this is set, the next frame each clone component receives can start its clone.
            _Cloning = true;

            foreach (var playback in RawPlayback.playbacks)
            {
                playback.Stop();

                // So it doesn't loop and the BVH keeps being extended.
                playback.loop = false;
            }

            OnStartExport?.Invoke();
            FindObjectOfType<TimeMachine>().PlayFastForwardExport();
        }

        private void Awake()
        {
            _instance = this;
        }

        void Start()
        {
            RawPlayback.OnFinishLoop += I_OnFinishLoop;
        }

        public void OnSelectSolution(Solution solution)
        {
            // The export folder follows the selected solution and the current project file.
            filename = SolutionUtils.FullExportFolder(solution, currentProjectFile.Value);
        }

        void OnDestroy()
        {
            RawPlayback.OnFinishLoop -= I_OnFinishLoop;
        }

        /// <summary>
        /// Acts only on the first loop end after a start, because _Cloning is cleared here; every
        /// playback is set back to speed 1.
        /// </summary>
        private void I_OnFinishLoop()
        {
            if (_Cloning)
            {
                // In case there are two playbacks or fails
                _Cloning = false;
                RawPlayback.playbacks.ForEach(x => x.playbackSpeed.Value = 1);
                OnFinishExport?.Invoke();
            }
        }
    }
}
