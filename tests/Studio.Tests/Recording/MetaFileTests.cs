using System.IO;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class MetaFileTests
    {
        static string TakePath(string name)
        {
            var root = Path.Combine(Path.GetTempPath(), name + "-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            Application.DataFolder = Path.Combine(root, "data");
            return Path.Combine(root, "take-1" + RecInfo.extension);
        }

        // A take's regions and per-suit body models are kept in "<take>.meta" by the meta file
        // store and come back from it; the stored suit colour wins over the model's own.
        [Fact]
        public void MetaFileKeepsRegionsAndBodyModelsPerSuit()
        {
            var take = TakePath("studio-meta");
            Player.Reset();
            RecordingScene.Build();
            var store = StoreWarehouse.Get<StoreRecMetaFile>();

            var meta = new RecMetaFile();
            meta.regions.Add(new RecRegion { name = "jump", StartTime = 1.5f, EndTime = 3f, loop = true });
            var anna = BodyModel.Default();
            anna.name = "anna";
            anna.TotalHeight = 1.62f;
            meta.SetBodyModelForSuit("S01", anna);
            meta.SetBodyModelForSuit("S02", BodyModel.Default());
            var bo = BodyModel.Default();
            bo.name = "bo";
            meta.SetBodyModelForSuit("S02", bo);
            Assert.True(store.Save(take, meta));

            Assert.True(File.Exists(take + ".meta"));
            var read = store.Load(take + ".meta");
            var region = Assert.Single(read.regions);
            Assert.Equal(("jump", 1.5f, 3f, true), (region.name, region.StartTime, region.EndTime, region.loop));
            Assert.Equal(2, read.bodyModels.Count);
            Assert.Equal(("anna", 1.62f), (read.GetBodyModelForSuit("S01").name, read.GetBodyModelForSuit("S01").TotalHeight));
            Assert.Equal("bo", read.GetBodyModelForSuit("S02").name);
            Assert.Null(read.GetBodyModelForSuit("S03"));

            // A take without a meta file gets an empty one.
            Assert.Empty(store.Load(take + "-none.meta").regions);
            Player.Quit();
        }

        // A region name with a colon comes back whole from the meta file.
        [Fact]
        public void MetaFileKeepsARegionNameWithAColon()
        {
            var take = TakePath("studio-meta-colon");
            Player.Reset();
            RecordingScene.Build();
            var store = StoreWarehouse.Get<StoreRecMetaFile>();
            var meta = new RecMetaFile();
            meta.regions.Add(new RecRegion { name = "take 2: jump" });
            Assert.True(store.Save(take, meta));

            Assert.Equal("take 2: jump", Assert.Single(store.Load(take + ".meta").regions).name);
            Player.Quit();
        }

        // Filters kept in the meta file come back with the setup of their type from the default
        // filter list (matched by type name even when the assembly part differs); filters whose
        // setup is not persisted are left out.
        [Fact]
        public void MetaFileFiltersGetTheirSetupAndOnlyPersistedOnesAreKept()
        {
            var take = TakePath("studio-meta-filters");
            Player.Reset();
            RecordingScene.Build();
            var store = StoreWarehouse.Get<StoreRecMetaFile>();
            store.filterSetup = ScriptableObject.CreateInstance<FiltersStaticList>();
            Scene.Wire(store.filterSetup, "productionFilters", new System.Collections.Generic.List<FiltersStaticList.FilterSetupInfo>
            {
                new FiltersStaticList.FilterSetupInfo { assemblyQualifiedName = typeof(TestGUIFilter).FullName + ", Studio.Old, Version=0.9.0.0", name = "GUI", persisted = true },
                new FiltersStaticList.FilterSetupInfo { assemblyQualifiedName = typeof(TestGraphsFilter).AssemblyQualifiedName, name = "Graphs", persisted = false },
            });
            var meta = new RecMetaFile();
            meta.filters.Add(new TestGraphsFilter());
            meta.filters.Add(new TestGUIFilter { active = false });
            Assert.True(store.Save(take, meta));

            var filter = Assert.Single(store.Load(take + ".meta").filters);
            Assert.IsType<TestGUIFilter>(filter);
            Assert.Equal(("GUI", false), (filter.Title, filter.active));
            Player.Quit();
        }

        // Region edits go through the command history: Ctrl+Z undoes the last one and
        // Ctrl+Shift+Z redoes it, each time saving the take's meta file; unloading the take
        // clears the history.
        [Fact]
        public void CtrlZUndoesAndCtrlShiftZRedoesARegionRemovalUntilTheTakeUnloads()
        {
            var take = TakePath("studio-undo");
            Player.Reset();
            Input.ResetInputAxes();
            Input.DefineButton("Shift", KeyCode.LeftShift, KeyCode.RightShift);
            RecordingScene.Build();
            new GameObject("Commands").AddComponent<CommandBehaviour>();
            Player.RunFrames(1);
            CommandManager.Clear();
            var store = StoreWarehouse.Get<StoreRecMetaFile>();
            var region = new RecRegion { name = "jump", StartTime = 1f, EndTime = 2f };
            RawPlayback.currentRecording = new RecInfo { fullpath = take };
            RawPlayback.currentMetaFile = new RecMetaFile();
            RawPlayback.currentMetaFile.regions.Add(region);

            CommandManager.Execute(new CommandRegionRemove(RawPlayback.currentRecording, RawPlayback.currentMetaFile, region));
            Assert.Empty(RawPlayback.currentMetaFile.regions);

            void Press(params KeyCode[] keys)
            {
                foreach (var key in keys)
                    Input.SetKey(key, true);
                Player.RunFrames(2);
                foreach (var key in keys)
                    Input.SetKey(key, false);
                Player.RunFrames(2);
            }

            Press(KeyCode.LeftControl, KeyCode.Z);
            Assert.Equal("jump", Assert.Single(store.Load(take + ".meta").regions).name);
            Assert.Same(region, Assert.Single(RawPlayback.currentMetaFile.regions));

            Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
            Assert.Empty(store.Load(take + ".meta").regions);
            Assert.Empty(RawPlayback.currentMetaFile.regions);

            // Z alone does nothing; after the take unloads there is nothing left to undo.
            Press(KeyCode.Z);
            Assert.Equal(1, CommandManager.undoSize);
            RawPlayback.UnloadPlayback();
            Assert.Equal((0, 0), (CommandManager.undoSize, CommandManager.redoSize));
            Input.ResetInputAxes();
            Player.Quit();
        }
    }
}
