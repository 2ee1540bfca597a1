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
    [Collection("Player")]
    public class FootLockTests
    {
        // Records a take of a suit whose left foot stands still for the first 50 frames while the
        // right one moves, then the other way round.
        static string RecordTake(string root)
        {
            var live = RecordTakeTests.LiveScene(root);
            Player.RunFrames(1);
            void Stream(int frames, System.Func<int, bool> leftStill)
            {
                for (int k = 0; k < frames; k++)
                {
                    live.Clock += 10000;
                    var frame = new Frame("S01", IPAddress.Loopback, 3, false, false, false, true, false, 0, new SuitDataState());
                    frame.sensors[0].addr = 160;
                    frame.sensors[1].addr = (int)MCU.LOCAL_ADDRESS.LEFT_FOOT;
                    frame.sensors[2].addr = (int)MCU.LOCAL_ADDRESS.RIGHT_FOOT;
                    for (int s = 0; s < 3; s++)
                    {
                        frame.sensors[s].quaternion = Quaternion.identity;
                        frame.sensors[s].microseconds = live.Clock;
                        // Gravity alone (1 g down, in the suit's north-east-down axes) on a still foot.
                        frame.sensors[s].acceleration = new Vector3(0, 0, -1);
                    }
                    frame.sensors[leftStill(k) ? 2 : 1].acceleration = new Vector3(2, 2, -1);
                    live.Receiver.OnDataReceived(Actor2HubFrame.PackFrame(frame), new IPEndPoint(IPAddress.Loopback, 14041));
                    Player.Tick(0.01f);
                }
            }
            Stream(120, k => true);
            live.Recorder.StartCapture();
            Stream(100, k => k < 50);
            live.Recorder.StopCapture();
            return Path.Combine(root, "take-1" + RecInfo.extension);
        }

        // The probability lock replays the take when it is added to a playback actor and keeps,
        // per frame, which foot stands still: that foot reads as locked.
        [Fact]
        public void ProbabilityLockMarksTheFootThatStandsStillInEveryFrame()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-locks-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            string takePath = RecordTake(root);
            Player.Reset();

            var catalogue = ScriptableObject.CreateInstance<FiltersStaticList>();
            Wire(catalogue, "productionFilters", new List<FiltersStaticList.FilterSetupInfo>
            {
                new FiltersStaticList.FilterSetupInfo { assemblyQualifiedName = typeof(BinaryProbabilityLockingFilter).AssemblyQualifiedName, name = "Lock", useFilter = true, order = 1 }
            });
            var filterData = ScriptableObject.CreateInstance<FilterData>();
            filterData.definedFilters = catalogue;
            var defaults = ScriptableObject.CreateInstance<StoreDefaultLiveFilters>();
            defaults.defaultLiveFilters = catalogue;
            var metaFiles = ScriptableObject.CreateInstance<StoreRecMetaFile>();
            metaFiles.persistor = ScriptableObject.CreateInstance<SourcePersistorMetaFileBinary>();
            var services = new GameObject("Services");
            services.SetActive(false);
            Wire(services.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { defaults, metaFiles });
            services.AddComponent<SmartsuitStudioReceiver>().autoStart = false;
            var manager = services.AddComponent<LiveFiltersManager>();
            manager.filterSource = filterData;
            Wire(manager, "_filterEnabledEvent", ScriptableObject.CreateInstance<StudioEventInt>());
            Wire(manager, "_filterDisabledEvent", ScriptableObject.CreateInstance<StudioEventInt>());
            services.SetActive(true);

            new GameObject("Camera").AddComponent<CameraNavigation>();
            var timerObject = new GameObject("PlaybackTimeMachine");
            timerObject.SetActive(false);
            var timer = timerObject.AddComponent<TimeMachine>();
            timer.timeScale = new FloatReference { constantValue = 1f };
            timer.loop = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            timer.playing = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            Wire(timer, "LoopStarted", ScriptableObject.CreateInstance<StudioEvent>());
            Wire(timer, "LoopEnded", ScriptableObject.CreateInstance<StudioEvent>());
            timerObject.SetActive(true);

            var actorObject = RecordTakeTests.Rig("P_S01");
            var actor = actorObject.AddComponent<SmartsuitStudioActor>();
            actor.isPlayback = true;
            actor.autoSelect = false;
            actor.HubID = "S01";
            actor.isRecording = RecordingScene.Reference<BoolReference>(ScriptableObject.CreateInstance<BoolVariable>());
            var playback = new GameObject("Playback").AddComponent<RawPlayback>();
            playback.transform.SetParent(actorObject.transform);
            playback.timer = timer;
            playback.isRecording = actor.isRecording;
            playback.activeRecording = RecordingScene.Reference<RecInfoReference>(ScriptableObject.CreateInstance<RecInfoVariable>());
            playback.playbackSpeed = new FloatReference { constantValue = 1f };
            var filtered = new GameObject("Filters").AddComponent<FilteredActor>();
            filtered.transform.SetParent(actorObject.transform);
            Wire(filtered, "commandRegistry", ScriptableObject.CreateInstance<CommandRegistry>());
            Wire(filtered, "_commandLogs", ScriptableObject.CreateInstance<StudioStringData>());
            filtered.OnPrepareForPreprocess = ScriptableObject.CreateInstance<StudioEvent>();
            filtered.OnPreprocessDone = ScriptableObject.CreateInstance<StudioEvent>();
            filtered.playbackSpeed = playback.playbackSpeed;
            actorObject.SetActive(true);
            Player.RunFrames(2);

            Assert.True(RawPlayback.LoadPlayback(StudioSerializer.ReadRecording(takePath)));
            var locks = (BinaryProbabilityLockingFilter)filtered.AddFilter(manager.FilterStructs.Single());
            Player.RunFrames(2);
            locks.RunPreprocess();
            for (int i = 0; i < 500 && filtered.Preprocessing; i++)
            {
                Player.Tick(0.01f);
            }

            Assert.False(filtered.Preprocessing);
            Assert.Equal(1f, locks.LeftFootLocked(30));
            Assert.Equal(0f, locks.RightFootLocked(30));
            Assert.Equal(0f, locks.LeftFootLocked(90));
            Assert.Equal(1f, locks.RightFootLocked(90));
            Player.Quit();
        }
    }
}
