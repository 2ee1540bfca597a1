/*
 * Builds a recordings explorer the way the studio scene wires it and drives it through project
 * selection, folder opening, search, rename, delete, duplicate and sort order. Each test writes a
 * throwaway project folder under the temp path and resets the player. It then builds the recording
 * scene and the panel through the Explorer helper, runs a frame, calls OnSolutionSelected and runs
 * a few more frames so the rows exist. Rows are found through the static ExplorerRow.rows list and
 * ExplorerRow.GetRow. The tests then check files on disk, the rows' active state and what is
 * stored in the project file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests.Recording
{
    /// <summary>
    /// The tests share static player state (Player, ExplorerRow.rows, Application.DataFolder), so
    /// they sit in one xUnit collection and never run in parallel with each other.
    /// </summary>
    [Collection("Player")]
    public class ExplorerTests
    {
        // The recordings explorer as the studio scene holds it: the UI scaler and the start
        // screen (closed) it reads, the right-click menu its rows read, and the panel with its
        // row prefab, whose parts are plain children.
        internal static ExplorerPanel Explorer(RecordingScene scene)
        {
            // The pointer is given a fixed on-screen position before any UI component is built.
            Input.mousePosition = new Vector3(1000, 400, 0);
            var scalerObject = new GameObject("UIScaler");
            // The scaler is created inactive so its assets are filled before it starts. It is then
            // switched on once so its startup code runs with a user scale factor of 1, and
            // switched off again so it stays closed.
            scalerObject.SetActive(false);
            var scaler = scalerObject.AddComponent<UIScaler>();
            Scene.FillAssets(scaler);
            scaler.scaleFactor_user.Value = 1f;
            scalerObject.SetActive(true);
            scalerObject.SetActive(false);
            RecordingScene.ProjectView(scene).gameObject.SetActive(false);
            new GameObject("RightClick").AddComponent<RightClickExplorerOptions>().gameObject.SetActive(false);

            var explorerObject = new GameObject("Explorer");
            // The panel stays inactive until every reference below is assigned; activating it at
            // the end runs its startup against a complete panel.
            explorerObject.SetActive(false);
            explorerObject.AddComponent<RectTransform>();
            var explorer = explorerObject.AddComponent<ExplorerPanel>();
            Scene.FillAssets(explorer);
            explorer.currentSolution = scene.Solution;
            explorer.currentProjectFile = scene.Project;
            var lockButton = new GameObject("Lock");
            lockButton.SetActive(false);
            explorer.browserLockBtn = lockButton.AddComponent<ToggleButton>();
            // The lock toggle gets an empty list of states rather than none at all.
            explorer.browserLockBtn._states = new List<ToggleButton.ToggleState>();
            explorer.searchField = new GameObject("Search").AddComponent<InputField>();
            explorer.scroller = new GameObject("Scroller").AddComponent<ScrollRect>();
            explorer.scrollerRect = explorer.scroller.gameObject.AddComponent<RectTransform>();
            explorer.content = new GameObject("Content").AddComponent<RectTransform>();

            // The prefab is kept inactive, so the template itself never runs row code; only the
            // rows made from it do.
            var prefab = new GameObject("Row");
            prefab.SetActive(false);
            prefab.AddComponent<RectTransform>();
            var row = prefab.AddComponent<ExplorerRow>();
            Scene.FillAssets(row);
            row.currentSolution = scene.Solution;
            row.currentProjectFile = scene.Project;
            // Each public instance field of the row that is still unset gets a child object named
            // after the field. A GameObject field receives the child itself. A concrete Component
            // field of any type other than ExplorerRow receives a new component of that type on
            // the child. A field of any other type gets an empty child and stays unset.
            foreach (var field in typeof(ExplorerRow).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // The `!o` test catches Unity objects that compare equal to null after being
                // destroyed. Fields that FillAssets already filled with live objects are kept as
                // they are.
                if (field.GetValue(row) != null && !(field.GetValue(row) is UnityEngine.Object o && !o))
                    continue;
                var part = new GameObject(field.Name);
                part.transform.SetParent(prefab.transform);
                if (field.FieldType == typeof(GameObject))
                    field.SetValue(row, part);
                else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType != typeof(ExplorerRow) && !field.FieldType.IsAbstract)
                    field.SetValue(row, part.AddComponent(field.FieldType));
            }
            explorer.rowPrefab = prefab;
            explorerObject.SetActive(true);
            return explorer;
        }

        // Selecting a project fills the explorer with its folders and .srec/.fbx files, leaving
        // out the export folder, .telridex folders and other files; folders open last time are
        // open again, the others hide their rows, and a search shows the matching rows only.
        [Fact]
        public void ProjectFolderBecomesTheTreeOfFoldersAndTakes()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-explorer-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            // "Export" matches the project's exportFolder "/Export", and ".telridex" is a folder
            // that must be skipped. Together with notes.txt, which is neither .srec nor .fbx, they
            // exercise the three exclusion rules.
            foreach (var dir in new[] { "scene-1/group-1", "scene-2", "Export", ".telridex" })
                Directory.CreateDirectory(Path.Combine(folder, dir));
            foreach (var file in new[] { "scene-1/take-1.srec", "scene-1/group-1/take-2.srec", "scene-2/jump.fbx", "scene-2/notes.txt", "Export/out.fbx", ".telridex/x.srec" })
                File.WriteAllText(Path.Combine(folder, file), "");
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            Input.ResetInputAxes();
            var scene = RecordingScene.Build();
            scene.Solution.Value = new Solution { path = folder };
            scene.Project.Value = new ProjectFile { projectName = "Dance", exportFolder = "/Export" };
            // Entries in openHierarchy are folder paths relative to the project, prefixed with the
            // separator, so scene-1 starts open.
            scene.Project.Value.openHierarchy.Add(Path.DirectorySeparatorChar + "scene-1");
            var explorer = Explorer(scene);
            Player.RunFrames(1);

            explorer.OnSolutionSelected(scene.Solution.Value);
            Player.RunFrames(3);

            string Relative(ExplorerRow r) => Path.GetRelativePath(folder, r.fullpath).Replace('\\', '/');
            // The expected order is the root row "." first, then a depth-first walk. Inside
            // scene-1 the file take-1.srec comes before the subfolder group-1. Export, .telridex
            // and their contents are absent, as is notes.txt.
            Assert.Equal(new[] { ".", "scene-1", "scene-1/take-1.srec", "scene-1/group-1", "scene-1/group-1/take-2.srec", "scene-2", "scene-2/jump.fbx" },
                ExplorerRow.rows.Select(Relative));
            var groupRow = ExplorerRow.GetRow(Path.Combine(folder, "scene-1", "group-1"));
            Assert.Equal(new[] { "take-2.srec" }, groupRow.children.Select(c => c.path));
            // scene-1 is open from openHierarchy and group-1 is not. So take-2.srec is hidden
            // while the group-1 row itself shows, and jump.fbx is hidden because scene-2 is
            // closed.
            Assert.True(groupRow.parent.IsOpen);
            Assert.False(groupRow.IsOpen);
            Assert.Equal(new[] { ".", "scene-1", "scene-1/take-1.srec", "scene-1/group-1", "scene-2" },
                ExplorerRow.rows.Where(r => r.gameObject.activeSelf).Select(Relative));

            explorer.searchField.text = "take";
            // DoSearch is called directly with the same text that is in the field. Only the two
            // rows whose names contain "take" stay active, whatever their folders' open state,
            // while folder rows and the root are hidden.
            explorer.DoSearch("take");
            Assert.Equal(new[] { "scene-1/take-1.srec", "scene-1/group-1/take-2.srec" },
                ExplorerRow.rows.Where(r => r.gameObject.activeSelf).Select(Relative));
            Player.Quit();
        }
        // Opening a folder row with its toggle shows its rows and keeps it open in the project
        // file, so the folder is open again when the project is selected the next time.
        [Fact]
        public void OpenedFolderIsKeptInTheProjectFile()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-explorer-open-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(Path.Combine(folder, "scene-1"));
            File.WriteAllText(Path.Combine(folder, "scene-1", "take-1.srec"), "");
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            Input.ResetInputAxes();
            var scene = RecordingScene.Build();
            scene.Solution.Value = new Solution { path = folder };
            scene.Project.Value = new ProjectFile { projectName = "Dance", exportFolder = "/Export" };
            var explorer = Explorer(scene);
            Player.RunFrames(1);
            explorer.OnSolutionSelected(scene.Solution.Value);
            Player.RunFrames(2);
            var take = ExplorerRow.GetRow(Path.Combine(folder, "scene-1", "take-1.srec"));
            // openHierarchy starts empty, so the take under scene-1 starts hidden.
            Assert.False(take.gameObject.activeSelf);

            take.parent.ToggleOpenFolder();
            Assert.True(take.gameObject.activeSelf);
            // The project is read back through the store rather than from scene.Project, which
            // shows that the toggle wrote the open folder out and did not only change it in
            // memory.
            var stored = StoreWarehouse.Get<StoreSolutionProject>().Load(scene.Solution.Value);
            Assert.Equal(new[] { Path.DirectorySeparatorChar + "scene-1" }, stored.openHierarchy);

            scene.Project.Value = stored;
            // Selecting the project again with the stored file must open scene-1 from its saved
            // openHierarchy.
            explorer.OnSolutionSelected(scene.Solution.Value);
            Player.RunFrames(2);
            Assert.True(ExplorerRow.GetRow(Path.Combine(folder, "scene-1", "take-1.srec")).gameObject.activeSelf);
            Player.Quit();
        }
        // Renaming a take row moves the take with its meta file and reference video and selects
        // it; a name another take already has is refused with the row's error message.
        [Fact]
        public void RenamedTakeMovesWithItsMetaAndVideoUnlessTheNameIsTaken()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-explorer-rename-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(folder);
            // Each file holds its own name, so after the rename its content shows which original
            // file it came from.
            foreach (var file in new[] { "take-1.srec", "take-1.srec.meta", "take-1.srec.MP4", "take-2.srec" })
                File.WriteAllText(Path.Combine(folder, file), file);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            Input.ResetInputAxes();
            new GameObject("IO").AddComponent<IOWarehouseSetup>();
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            var scene = RecordingScene.Build();
            scene.Solution.Value = new Solution { path = folder };
            scene.Project.Value = new ProjectFile { projectName = "Dance", exportFolder = "/Export" };
            var explorer = Explorer(scene);
            Player.RunFrames(1);
            explorer.OnSolutionSelected(scene.Solution.Value);
            Player.RunFrames(2);
            var row = ExplorerRow.GetRow(Path.Combine(folder, "take-1.srec"));

            row.Rename();
            // The rename field offers the take's name without its .srec extension.
            Assert.Equal("take-1", row.renameField.text);
            // Once the surrounding spaces are trimmed, " take-2 " becomes take-2.srec, which
            // already exists. The rename is refused and take-1.srec stays in place.
            row.renameField.text = " take-2 ";
            row.FinishRename();
            Assert.True(row.sameNameErrorPanel.activeSelf);
            Assert.Equal("File already exists. Please give a different name.", row.sameNameErrorMessage.text);
            Assert.True(File.Exists(Path.Combine(folder, "take-1.srec")));

            row.renameField.text = "jump";
            row.FinishRename();
            Assert.False(row.sameNameErrorPanel.activeSelf);
            Assert.Equal(Path.Combine(folder, "jump.srec"), row.fullpath);
            // The meta file and the video follow the take under its new name. In ordinal order
            // "jump.srec.MP4" sorts before "jump.srec.meta" because 'M' (77) is less than 'm'
            // (109).
            Assert.Equal(new[] { "jump.srec", "jump.srec.MP4", "jump.srec.meta", "take-2.srec" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
            Assert.Equal("take-1.srec.meta", File.ReadAllText(Path.Combine(folder, "jump.srec.meta")));
            // The renamed take also becomes the selected file under its new path.
            Assert.Equal(row.fullpath, row.selectedFile.Value);
            Player.Quit();
        }
        // Takes whose names hold long numbers, such as a date and time, list in numeric order.
        [Fact]
        public void TakesWithLongNumbersListInNumericOrder()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-explorer-sort-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(folder);
            // Compared character by character, "take-2…" would come before "take-9" because '2' <
            // '9'. Compared by number, 9 comes first. The 14-digit runs exceed Int32's range, so
            // the comparison must handle numbers that large.
            foreach (var file in new[] { "take-20240501130000.srec", "take-9.srec", "take-20240501093015.srec" })
                File.WriteAllText(Path.Combine(folder, file), "");
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            Input.ResetInputAxes();
            var scene = RecordingScene.Build();
            scene.Solution.Value = new Solution { path = folder };
            scene.Project.Value = new ProjectFile { projectName = "Dance", exportFolder = "/Export" };
            var explorer = Explorer(scene);
            Player.RunFrames(1);

            explorer.OnSolutionSelected(scene.Solution.Value);
            Player.RunFrames(2);

            Assert.Equal(new[] { "take-9.srec", "take-20240501093015.srec", "take-20240501130000.srec" },
                ExplorerRow.rows.Skip(1).Select(r => r.path));
            Player.Quit();
        }
        // Renaming an .fbx row keeps one .fbx extension; the name of another .fbx file is
        // refused with the row's error message.
        [Fact]
        public void RenamedFbxKeepsOneExtensionUnlessTheNameIsTaken()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-explorer-fbx-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(folder);
            foreach (var file in new[] { "jump.fbx", "run.fbx" })
                File.WriteAllText(Path.Combine(folder, file), file);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            Input.ResetInputAxes();
            new GameObject("IO").AddComponent<IOWarehouseSetup>();
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            var scene = RecordingScene.Build();
            scene.Solution.Value = new Solution { path = folder };
            scene.Project.Value = new ProjectFile { projectName = "Dance", exportFolder = "/Export" };
            var explorer = Explorer(scene);
            Player.RunFrames(1);
            explorer.OnSolutionSelected(scene.Solution.Value);
            Player.RunFrames(2);
            var row = ExplorerRow.GetRow(Path.Combine(folder, "jump.fbx"));

            row.Rename();
            // Unlike a take, an .fbx row offers its full name, extension included, for editing.
            Assert.Equal("jump.fbx", row.renameField.text);
            // "run" gains the .fbx extension, which collides with run.fbx, so the rename is
            // refused.
            row.renameField.text = "run";
            row.FinishRename();
            Assert.True(row.sameNameErrorPanel.activeSelf);
            Assert.Equal("File already exists. Please give a different name.", row.sameNameErrorMessage.text);

            // Typing the extension yourself still gives hop.fbx and not hop.fbx.fbx.
            row.renameField.text = "hop.fbx";
            row.FinishRename();
            Assert.False(row.sameNameErrorPanel.activeSelf);
            Assert.Equal(new[] { "hop.fbx", "run.fbx" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
            Assert.Equal("jump.fbx", File.ReadAllText(Path.Combine(folder, "hop.fbx")));
            Player.Quit();
        }
        // Deleting a take row and confirming in the prompt moves the take and its meta file from
        // the project into the desktop's trash and removes the row; the other take stays.
        [Fact]
        public void DeletedTakeGoesWithItsMetaIntoTheTrash()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-explorer-delete-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(folder);
            foreach (var file in new[] { "take-1.srec", "take-1.srec.meta", "take-2.srec" })
                File.WriteAllText(Path.Combine(folder, file), file);
            Application.DataFolder = Path.Combine(root, "data");
            // Paths that the explorer sends to the trash are collected here and checked through
            // Paths(). The using declaration disposes of it when the test ends.
            using var trash = new Trash();
            Player.Reset();
            Input.ResetInputAxes();
            var prompt = new GameObject("Prompt", typeof(RectTransform));
            prompt.SetActive(false);
            var confirm = prompt.AddComponent<Prompt>();
            confirm.txt = prompt.AddComponent<Text>();
            // The accept, reject and OK slots share one label and one button object; the test only
            // reads txt and calls OnAccept.
            confirm.acceptText = confirm.rejectText = new GameObject("Label").AddComponent<Text>();
            confirm.acceptButton = confirm.rejectButton = confirm.okButton = new GameObject("Button");
            prompt.SetActive(true);
            var scene = RecordingScene.Build();
            scene.Solution.Value = new Solution { path = folder };
            scene.Project.Value = new ProjectFile { projectName = "Dance", exportFolder = "/Export" };
            var explorer = Explorer(scene);
            // Rows sit in the scroll view's content, under its viewport, as in the scene.
            var viewport = new GameObject("Viewport", typeof(RectTransform));
            viewport.transform.SetParent(explorer.scroller.transform);
            explorer.content.SetParent(viewport.transform);
            Player.RunFrames(1);
            explorer.OnSolutionSelected(scene.Solution.Value);
            Player.RunFrames(2);

            // Delete only opens the prompt. Nothing moves until OnAccept, and the frame after that
            // lets the row be removed.
            ExplorerRow.GetRow(Path.Combine(folder, "take-1.srec")).Delete();
            Assert.Equal("Are you sure you want to delete this file?", confirm.txt.text);
            confirm.OnAccept();
            Player.RunFrames(1);

            Assert.Equal(new[] { "take-2.srec" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            Assert.Null(ExplorerRow.GetRow(Path.Combine(folder, "take-1.srec")));
            // The take goes to the trash first and its meta file second, and take-2.srec is left
            // untouched.
            Assert.Equal(new[] { Path.Combine(folder, "take-1.srec"), Path.Combine(folder, "take-1.srec.meta") }, trash.Paths());
            Player.Quit();
        }
        // Duplicating a take row writes a new take beside it holding its first suit twice (as
        // CP1 and CP2), which reads back with the same frames under those names, and adds the new take's row.
        [Fact]
        public void DuplicatedTakeHoldsTheFirstSuitTwiceAndGetsItsRow()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-explorer-duplicate-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(folder);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            // RecordTake returns the frames it sent, which are the reference for both copies.
            var sent = RecordTakeTests.RecordTake(folder, 20);
            Player.Reset();
            Input.ResetInputAxes();
            new GameObject("IO").AddComponent<IOWarehouseSetup>();
            var scene = RecordingScene.Build();
            scene.Solution.Value = new Solution { path = folder };
            scene.Project.Value = new ProjectFile { projectName = "Dance", exportFolder = "/Export" };
            var explorer = Explorer(scene);
            Player.RunFrames(1);
            explorer.OnSolutionSelected(scene.Solution.Value);
            Player.RunFrames(2);

            ExplorerRow.GetRow(Path.Combine(folder, "take-1.srec")).DuplicateFirstSuit();
            Player.RunFrames(2);

            // The copy is named after the source with "_duplicate" inserted before the extension.
            var copy = Path.Combine(folder, "take-1_duplicate.srec");
            Assert.NotNull(ExplorerRow.GetRow(copy));
            var read = StudioSerializer.ReadRecording(copy);
            Assert.NotNull(read);
            Assert.Equal(new[] { "CP1", "CP2" }, read.ssrInfo.Select(s => s.suitname));
            // Each copy's frames carry its own suit name in their first three bytes.
            foreach (var suit in read.ssrInfo)
                Assert.Equal(sent.Select(p => System.Text.Encoding.ASCII.GetBytes(suit.suitname).Concat(p.Skip(3)).ToArray()), suit.rawData);
            Player.Quit();
        }
    }
}
