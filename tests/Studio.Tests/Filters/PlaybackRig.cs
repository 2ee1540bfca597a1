/*
 * Records a take from a simulated live suit and loads it on a playback actor for filter tests.
 * RecordTake points the data folder at a new temp folder, streams frames into a live scene,
 * records some of them, resets the player and returns the take's path. Load then builds services,
 * a playback time machine and a playback actor with a FilteredActor, loads the take through
 * RawPlayback and adds each catalogue filter to the actor. Load does not reset the player, so
 * objects a test adds between the two calls, such as a StudioEngine, take part. Preprocess and
 * WaitPreprocessing tick the player until the actor stops preprocessing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using FenroVik;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking.Studio;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Smartsuit.Studio.Filters;
using NorreNix;
using Studio.Scripts.CommandRegistry.Shared;
using Studio.Tests.Recording;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Filters
{
    // A take recorded from a live suit, then loaded on a playback actor of the studio scene with
    // the given filters of the catalogue.
    class PlaybackRig
    {
        public FilteredActor filtered;
        public SmartsuitStudioActor actor;
        /// <summary>
        /// The manager whose FilterStructs Load adds to the actor; tests change their setup before
        /// loading a take again.
        /// </summary>
        public LiveFiltersManager manager;

        // Streams 120 frames before the take and records `frames` more; shape sets the suit's
        // three sensors (hips, left foot, right foot) of frame k, which come as still sensors.
        public static string RecordTake(int frames, System.Action<Frame, int> shape)
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-filters-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            // Each take gets its own temp root with the data folder under it, so takes of
            // different tests don't mix.
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            var live = RecordTakeTests.LiveScene(root);
            Player.RunFrames(1);
            void Stream(int count, System.Action<Frame, int> set)
            {
                for (int k = 0; k < count; k++)
                {
                    // The clock moves 10 000 µs per frame, 100 frames per second of suit time,
                    // matching the 0.01 s tick after each frame.
                    live.Clock += 10000;
                    // Three sensors, which the addresses below assign to hips, left foot and right
                    // foot.
                    var frame = new Frame("S01", IPAddress.Loopback, 3, false, false, false, true, false, 0, new SuitDataState());
                    frame.sensors[0].addr = 160;
                    frame.sensors[1].addr = (int)MCU.LOCAL_ADDRESS.LEFT_FOOT;
                    frame.sensors[2].addr = (int)MCU.LOCAL_ADDRESS.RIGHT_FOOT;
                    for (int s = 0; s < 3; s++)
                    {
                        frame.sensors[s].quaternion = Quaternion.identity;
                        frame.sensors[s].microseconds = live.Clock;
                        // Gravity alone (1 g down, in the suit's north-east-down axes).
                        frame.sensors[s].acceleration = new Vector3(0, 0, -1);
                    }
                    // The hips at 1 m: the body model's hip position is (-x, -z, y) of the magnetometer.
                    frame.sensors[0].magnetometer = new Vector3(0, 0, -1);
                    set(frame, k);
                    live.Receiver.OnDataReceived(Actor2HubFrame.PackFrame(frame), new IPEndPoint(IPAddress.Loopback, 14041));
                    Player.Tick(0.01f);
                }
            }
            // Capture starts only after the 120 unshaped frames, so the shaped frames are the ones
            // recorded.
            Stream(120, (f, k) => { });
            live.Recorder.StartCapture();
            Stream(frames, shape);
            live.Recorder.StopCapture();
            // The reset ends the live scene before Load builds on it; the returned path is
            // root/take-1 plus RecInfo.extension.
            Player.Reset();
            return Path.Combine(root, "take-1" + RecInfo.extension);
        }

        public static PlaybackRig Load(string take, params System.Type[] filterTypes)
        {
            var rig = new PlaybackRig();
            var catalogue = ScriptableObject.CreateInstance<FiltersStaticList>();
            // Unlike the live rig, entries here carry no live flags; order still counts from 1 in
            // the order the types were passed.
            Wire(catalogue, "productionFilters", filterTypes.Select((t, i) => new FiltersStaticList.FilterSetupInfo
            {
                assemblyQualifiedName = t.AssemblyQualifiedName, name = t.Name, useFilter = true, order = i + 1
            }).ToList());
            var filterData = ScriptableObject.CreateInstance<FilterData>();
            filterData.definedFilters = catalogue;
            var defaults = ScriptableObject.CreateInstance<StoreDefaultLiveFilters>();
            defaults.defaultLiveFilters = catalogue;
            // The meta-file store saves with the binary persistor and takes this catalogue as its
            // filter setup; tests read saved filters back through it.
            var metaFiles = ScriptableObject.CreateInstance<StoreRecMetaFile>();
            metaFiles.persistor = ScriptableObject.CreateInstance<SourcePersistorMetaFileBinary>();
            metaFiles.filterSetup = catalogue;
            var services = new GameObject("Services");
            services.SetActive(false);
            Wire(services.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { defaults, metaFiles });
            services.AddComponent<SmartsuitStudioReceiver>().autoStart = false;
            rig.manager = services.AddComponent<LiveFiltersManager>();
            rig.manager.filterSource = filterData;
            Wire(rig.manager, "_filterEnabledEvent", ScriptableObject.CreateInstance<StudioEventInt>());
            Wire(rig.manager, "_filterDisabledEvent", ScriptableObject.CreateInstance<StudioEventInt>());
            services.SetActive(true);

            new GameObject("Camera").AddComponent<CameraNavigation>();
            var timerObject = new GameObject("PlaybackTimeMachine");
            // The time machine stays inactive until its time scale, loop and playing flags and
            // both loop events are set.
            timerObject.SetActive(false);
            var timer = timerObject.AddComponent<TimeMachine>();
            timer.timeScale = new FloatReference { constantValue = 1f };
            timer.loop = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            timer.playing = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            Wire(timer, "LoopStarted", ScriptableObject.CreateInstance<StudioEvent>());
            Wire(timer, "LoopEnded", ScriptableObject.CreateInstance<StudioEvent>());
            timerObject.SetActive(true);

            var actorObject = RecordTakeTests.Rig("P_S01");
            var actor = rig.actor = actorObject.AddComponent<SmartsuitStudioActor>();
            actor.isPlayback = true;
            actor.autoSelect = false;
            // S01 is the hub id RecordTake puts on every frame.
            actor.HubID = "S01";
            actor.isRecording = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            var playback = new GameObject("Playback").AddComponent<RawPlayback>();
            playback.transform.SetParent(actorObject.transform);
            playback.timer = timer;
            // RawPlayback shares the time machine and the actor's recording flag.
            playback.isRecording = actor.isRecording;
            playback.activeRecording = RecordingScene.Reference<RecInfoReference>(ScriptableObject.CreateInstance<RecInfoVariable>());
            playback.playbackSpeed = new FloatReference { constantValue = 1f };
            var filtered = rig.filtered = new GameObject("Filters").AddComponent<FilteredActor>();
            filtered.transform.SetParent(actorObject.transform);
            Wire(filtered, "commandRegistry", ScriptableObject.CreateInstance<CommandRegistry>());
            Wire(filtered, "_commandLogs", ScriptableObject.CreateInstance<StudioStringData>());
            filtered.OnPrepareForPreprocess = ScriptableObject.CreateInstance<StudioEvent>();
            filtered.OnPreprocessDone = ScriptableObject.CreateInstance<StudioEvent>();
            // The filters read the same playback speed reference as RawPlayback.
            filtered.playbackSpeed = playback.playbackSpeed;
            actorObject.SetActive(true);
            Player.RunFrames(2);

            // The take is loaded before any filter is added; each of the manager's FilterStructs
            // is then added in its list order.
            Assert.True(RawPlayback.LoadPlayback(StudioSerializer.ReadRecording(take)));
            foreach (var filter in rig.manager.FilterStructs)
            {
                filtered.AddFilter(filter);
            }
            Player.RunFrames(2);
            return rig;
        }

        /// <summary>
        /// Single makes the calling test fail unless exactly one filter of type T is on the actor.
        /// </summary>
        public T Filter<T>() where T : Filter => filtered.CurrentFilters.OfType<T>().Single();

        // Runs the filter's preprocessing: the take replayed fast through the filters.
        public void Preprocess(Filter filter)
        {
            filter.RunPreprocess();
            WaitPreprocessing();
        }

        public void WaitPreprocessing()
        {
            // Waits at most 500 ticks of 0.01 s, 5 s of player time, and then fails if the actor
            // is still preprocessing.
            for (int i = 0; i < 500 && filtered.Preprocessing; i++)
            {
                Player.Tick(0.01f);
            }
            Assert.False(filtered.Preprocessing);
        }
    }
}
