using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class FilteredActorTests
    {
        // The treadmill filter of the live catalogue, always on, pins the hips of a live suit at
        // its set position whatever the suit's frames say.
        [Fact]
        public void LiveTreadmillFilterPinsTheHipsOfEverySuitFrame()
        {
            var rig = LiveRig.Start("Ann", typeof(TreadmillFilter));
            Assert.IsType<TreadmillFilter>(rig.filtered.CurrentFilters.Single());

            // Live settings are edited on the manager's copy; every actor's filter takes them.
            var treadmill = rig.Settings<TreadmillFilter>();
            treadmill.LockVertical = true;
            treadmill.useCOM = false;
            treadmill.position = new Vector3(1f, 0.9f, 2f);
            Player.Tick(0.02f);

            for (int k = 0; k < 5; k++)
            {
                // A hips sensor walking forward, as the suit sends it.
                rig.Send(k, new Vector3(0.3f * k, 0, -1f), Quaternion.identity);
                Assert.Equal(new Vector3(1f, 0.9f, 2f), rig.hips.position);
                Player.Tick(0.02f);
            }
        }

        // Destroys the actor's filters while the studio engine is there, so they leave the take's
        // static load events (destroyed after the engine, they would stay on them).
        static void Quit(PlaybackRig rig)
        {
            UnityEngine.Object.DestroyImmediate(rig.filtered.gameObject);
            Player.Quit();
        }

        // A take starts the catalogue's filters that are always on for playback when it loads,
        // and not the ones always on live (the studio engine hooks the actor to the take's load).
        [Fact]
        public void LoadingATakeStartsTheAlwaysOnPlaybackFilters()
        {
            string take = PlaybackRig.RecordTake(20, (frame, k) => { });
            new GameObject("Engine").AddComponent<StudioEngine>();
            var rig = PlaybackRig.Load(take, typeof(DriftFilter), typeof(TreadmillFilter));
            ((FiltersStaticList.FilterSetupInfo)rig.manager.FilterStructs[0].Setup).alwaysOnPlayback = true;
            ((FiltersStaticList.FilterSetupInfo)rig.manager.FilterStructs[1].Setup).alwaysOnLive = true;

            Assert.True(RawPlayback.LoadPlayback(StudioSerializer.ReadRecording(take)));
            Player.RunFrames(2);
            Assert.IsType<DriftFilter>(rig.filtered.CurrentFilters.Single());
            Quit(rig);
        }

        // Copy Keys and Paste Keys, the buttons of two filters' panels, carry one weight curve
        // onto the other filter: the paste is saved in the take's meta file and the filter is to
        // be preprocessed again.
        [Fact]
        public void PastedKeysAreSavedInTheMetaFileAndMarkTheFilterDirty()
        {
            string take = PlaybackRig.RecordTake(20, (frame, k) => { });
            new GameObject("Engine").AddComponent<StudioEngine>();
            var rig = PlaybackRig.Load(take, typeof(SmoothFilter), typeof(SpringFilter));
            var smooth = rig.Filter<SmoothFilter>();
            var spring = rig.Filter<SpringFilter>();
            rig.filtered.PreprocessAllFilters();
            rig.WaitPreprocessing();
            Assert.False(smooth.Dirty);
            spring.Weight(0.5f, 0f);
            void Press(Filter filter, string title)
            {
                var button = new GameObject(title).AddComponent<FilterFieldButton>();
                button.Init(filter, filter.Methods.Single(m => m.Title == title));
                button.Execute();
            }

            Press(spring, "Copy Keys");
            Press(smooth, "Paste Keys");
            Assert.True(smooth.Dirty);
            var saved = StoreWarehouse.Get<StoreRecMetaFile>().persistor.Load(RawPlayback.currentRecording.MetafilePath);
            Assert.Contains(new BezierFrame { time = 0.5f, value = 0f }, saved.filters.OfType<SmoothFilter>().Single().curves[0].keys);
            Quit(rig);
        }

        // A setting in a grouped parameter of a take's filter, unticked in the filter's panel,
        // is ticked again by undo.
        [Fact]
        public void UndoTicksAgainAGroupedSettingUntickedInTheFilterPanel()
        {
            string take = PlaybackRig.RecordTake(20, (frame, k) => { });
            new GameObject("Engine").AddComponent<StudioEngine>();
            var rig = PlaybackRig.Load(take, typeof(BodyAlignmentFilter));
            var alignment = rig.Filter<BodyAlignmentFilter>();
            var field = alignment.Fields.Single(f => f.Title == "Settings");
            var row = new GameObject("shin2hiplock").AddComponent<FilterFieldGroupBool>();
            row.title = new GameObject("Title").AddComponent<Text>();
            row.toggle = new GameObject("Toggle").AddComponent<Toggle>();
            row.Init(alignment, field, typeof(BodyCalibration.LimitSettings).GetField("shin2hiplock"));
            Player.RunFrames(1);
            CommandManager.Clear();

            row.toggle.isOn = false;
            row.SetValue();
            Assert.False(alignment.settings.shin2hiplock);
            CommandManager.Undo();
            Assert.True(alignment.settings.shin2hiplock);
            Assert.True(row.toggle.isOn);
            Quit(rig);
        }
    }
}
