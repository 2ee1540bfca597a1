using System;
using System.IO;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class ProjectTests
    {
        // The start screen makes a project from the typed name: its folder under the default
        // project path (Documents, here a temporary home), the scene folder, the project list
        // projects.ssproj in persistent data, its row in projects.db, and the project file with
        // its own export folder and the guid of that row.
        [Fact]
        public void NewProjectMakesItsFolderTheProjectListAndItsDatabaseRow()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-project-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "home", "Documents"));
            var home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", Path.Combine(root, "home"));
            try
            {
                Application.DataFolder = Path.Combine(root, "data");
                Player.Reset();
                var scene = RecordingScene.Build();
                var view = RecordingScene.ProjectView(scene);
                var helper = Database(scene);
                Player.RunFrames(2);

                view.newProjectNameField.text = " Dance ";
                view.OpenNewProject();
                Player.RunFrames(2);

                var folder = Path.Combine(SolutionUtils.defaultProjectPath, "Dance");
                Assert.Equal(folder, scene.Solution.Value.path);
                Assert.True(Directory.Exists(Path.Combine(folder, "scene-1")));
                Assert.True(File.Exists(Path.Combine(folder, "Dance.ss")));
                var list = StudioSerializer_v1_1.ReadSettings(Path.Combine(Application.persistentDataPath, "projects.ssproj"));
                Assert.Equal(new[] { folder }, list.solutions.ConvertAll(s => s.path));

                Assert.NotEqual(Guid.Empty, scene.Project.Value.Guid);
                Assert.Equal(scene.Project.Value.Guid, helper.ReadProjectGuid(folder));
                Assert.Empty(helper.ReadRecordings(scene.Project.Value.Guid));
                var stored = StudioSerializer_v1_0.ReadProjectFile(Path.Combine(folder, "Dance.ss"));
                Assert.Equal(("Dance", Path.DirectorySeparatorChar + "Export", scene.Project.Value.Guid), (stored.projectName, stored.exportFolder, stored.Guid));
                Player.Quit();
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        // The project database as the scene wires it: its helper, solution and project, shared
        // with the project initializer.
        static SQLiteHelper Database(RecordingScene scene)
        {
            var database = new GameObject("Database").AddComponent<DatabaseBehaviour>();
            var helper = ScriptableObject.CreateInstance<SQLiteHelper>();
            database.databaseHelper = helper;
            database.solution = scene.Solution;
            database.projectFile = scene.Project;
            var initializer = database.GetComponent<ProjectInitializer>();
            initializer.databaseHelper = helper;
            initializer.solution = scene.Solution;
            initializer.project = scene.Project;
            return helper;
        }

        // A project opened for the first time has its takes indexed in one transaction; a take
        // that does not read stops the indexing, but what was stored before it is committed.
        [Fact]
        public void IndexingStoppedByAnUnreadableTakeStillCommitsTheProjectRow()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-project-index-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "broken" + RecInfo.extension), "not a take");
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            var scene = RecordingScene.Build();
            var helper = Database(scene);
            Player.RunFrames(2);

            scene.Solution.Value = new Solution { path = folder };
            Player.RunFrames(2);

            var reader = ScriptableObject.CreateInstance<SQLiteHelper>();
            reader.Init("projects.db");
            Assert.Equal(scene.Project.Value.Guid, reader.ReadProjectGuid(folder));
            reader.Close();
            Player.Quit();
        }

        // A project opened from its row becomes the current one with its own stored project file,
        // so the export panel exports to that project's export folder.
        [Fact]
        public void OpenedProjectExportsToItsOwnExportFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-project-open-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Ballet");
            Directory.CreateDirectory(folder);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            var scene = RecordingScene.Build();
            var solution = new Solution { path = folder };
            StoreWarehouse.Get<StoreSolutionProject>().Store(solution, new ProjectFile { projectName = "Ballet", exportFolder = Path.DirectorySeparatorChar + "Renders" });
            var options = new GameObject("ExportOptions").AddComponent<CloneExportOptions>();
            options.currentProjectFile = scene.Project;
            // The scene hands each change of the current solution to the export options.
            scene.Solution.variable.OnChange.AddListener(options.OnSelectSolution);

            var rowObject = new GameObject("ProjectRow");
            rowObject.SetActive(false);
            var row = rowObject.AddComponent<ProjectRow>();
            Scene.FillAssets(row);
            row.Init(solution);
            row.currentSolution = scene.Solution;
            row.currentProjectFile = scene.Project;
            row.pathTxt = new GameObject("Path").AddComponent<Text>();
            row.dateTxt = new GameObject("Date").AddComponent<Text>();
            row.descrTxt = new GameObject("Description").AddComponent<Text>();
            rowObject.SetActive(true);
            Player.RunFrames(1);

            row.OpenSolution();
            Assert.Equal(Path.Combine(folder, "Renders"), CloneExportOptions.filename);
            Player.Quit();
        }

        // The project file keeps what the project screen stores; renaming the project leaves one
        // project file in the folder, and a file that does not read gives the default project.
        [Fact]
        public void ProjectFileIsKeptUnderTheProjectsNameAndAnUnreadableOneGivesTheDefault()
        {
            var folder = Path.Combine(Path.GetTempPath(), "studio-projectfile-" + Path.GetRandomFileName(), "Dance");
            Directory.CreateDirectory(folder);
            var solution = new Solution { path = folder };
            var persistor = ScriptableObject.CreateInstance<Jalvorix.Smartsuit.Studio.Data.Persisted.SourcePersistorProjectFileBinary>();
            var project = new ProjectFile
            {
                projectName = "Dance", exportFolder = "/Export", numOfRecordings = 3, Guid = Guid.NewGuid(),
                defaultProfileNames = new System.Collections.Generic.List<string> { "anna", "bo" },
            };
            persistor.Save(solution, project);
            project.projectName = "Ballet";
            persistor.Save(solution, project);

            Assert.Equal(new[] { Path.Combine(folder, "Ballet.ss") }, Directory.GetFiles(folder, "*.ss"));
            var read = persistor.Load(solution);
            Assert.Equal(("Ballet", "/Export", 3, project.Guid), (read.projectName, read.exportFolder, read.numOfRecordings, read.Guid));
            Assert.Equal(project.defaultProfileNames, read.defaultProfileNames);

            File.WriteAllText(Path.Combine(folder, "Ballet.ss"), "not a project");
            read = persistor.Load(solution);
            Assert.Equal("Dance", read.projectName);
            Assert.Equal(Path.DirectorySeparatorChar + "Export", read.exportFolder);
        }

        // Takes are indexed by the SHA1 of their content: a take moved inside the project is
        // still found, and a version change reaches the row through the given SQL.
        [Fact]
        public void ProjectDatabaseFindsTakesByContentAndUpdatesTheirVersion()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-projectdb-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(Path.Combine(folder, "scene-1"));
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            RecordTakeTests.RecordTake(Path.Combine(folder, "scene-1"), 20);

            var helper = ScriptableObject.CreateInstance<SQLiteHelper>();
            helper.Init("projects.db");
            var solution = new Solution { path = folder };
            var project = new ProjectFile { projectName = "Dance" };
            var take = Path.Combine(folder, "scene-1", "take-1" + RecInfo.extension);
            helper.InsertProject(project, solution);
            helper.InsertRecording(RecInfo.Load(take), solution.recordingsPath, project.Guid, HashComputer.ComputeSHA1(take));

            var stored = Assert.Single(helper.ReadRecordings(project.Guid));
            Assert.Equal(take, stored.fullpath);
            Assert.Equal(RecordingSerializer14.file_version, stored.Version);
            var moved = Path.Combine(folder, "take-1" + RecInfo.extension);
            File.Move(take, moved);
            Assert.Equal(stored.Guid, helper.ReadRecordingGuid(moved));

            Assert.Equal(1, helper.UpdateRecordingVersion(stored.Guid, 21));
            Assert.Equal(21, Assert.Single(helper.ReadRecordings(project.Guid, folder)).Version);
            helper.Close();
            Player.Quit();
        }
    }
}
