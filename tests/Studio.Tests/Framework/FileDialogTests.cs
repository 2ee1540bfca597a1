using System;
using System.IO;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Tests.Filters;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Framework
{
    [Collection("Player")]
    public class FileDialogTests
    {
        static readonly string Model = Path.Combine(Application.streamingAssetsPath, "Studio", "Research", "finalized_model.sav");

        static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "studio-dialog-" + Path.GetRandomFileName())).FullName;

        // Runs act with a zenity of the test's own first on PATH: a shell script that keeps its
        // arguments in a file "args" beside it, then runs the given lines. Answers those arguments.
        static string WithZenity(string lines, Action act)
        {
            string bin = Folder(), script = Path.Combine(bin, "zenity"), args = Path.Combine(bin, "args"), path = Environment.GetEnvironmentVariable("PATH");
            File.WriteAllText(script, "#!/bin/sh\nprintf '%s\\n' \"$@\" > " + args + "\n" + lines + "\n");
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserExecute);
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try { act(); }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            return File.Exists(args) ? File.ReadAllText(args) : "";
        }

        static PerformanceTestFilter PerformanceTest()
        {
            var rig = LiveRig.Start(() =>
            {
                new GameObject("IO").AddComponent<IOWarehouseSetup>();
                new GameObject("Browser").AddComponent<NativeFileBrowser>();
            }, "Ann", typeof(PerformanceTestFilter));
            rig.Send(0, new Vector3(0, 0, -1), Quaternion.identity);
            return rig.Filter<PerformanceTestFilter>();
        }

        // "Select new model": the file picked in the dialog becomes the pose predictor's model.
        [Fact]
        public void SelectNewModelCopiesThePickedFileToTheResearchFolder()
        {
            Player.Reset();
            string picked = Path.Combine(Folder(), "picked model.sav");
            File.WriteAllText(picked, picked);
            new GameObject("Browser").AddComponent<NativeFileBrowser>();
            var args = WithZenity("echo '" + picked + "'", () => new GameObject("Selector").AddComponent<ML_modelSelector>().SelectNewModel());
            Assert.Equal("--file-selection\n", args);
            Assert.Equal(picked, File.ReadAllText(Model));
        }

        // The performance test's "Change" takes the folder picked; "Save" writes the report there.
        [Fact]
        public void PerformanceTestSavesItsReportInTheFolderPicked()
        {
            var filter = PerformanceTest();
            string folder = Folder();
            WithZenity("echo '" + folder + "'", filter.ChangeSaveDestination);
            filter.SaveToDestination();
            Assert.Contains("Distance=", File.ReadAllText(Path.Combine(folder, "performance_report.benchmark")));
        }

        // An actor with no contact points, held still for a second: the report still counts the
        // left foot's touchdowns (behaviour 8) after the start mark.
        [Fact]
        public void PerformanceTestOfAnActorWithNoContactPointsCountsItsSteps()
        {
            var rig = LiveRig.Start(() =>
            {
                new GameObject("IO").AddComponent<IOWarehouseSetup>();
                new GameObject("Browser").AddComponent<NativeFileBrowser>();
            }, "Ann", typeof(PerformanceTestFilter));
            var filter = rig.Filter<PerformanceTestFilter>();
            for (int k = 0; k < 104; k++)
            {
                if (k == 100) filter.SetStartPosition();
                var frame = rig.Still(k, new Vector3(0, 0, -1), Quaternion.identity, true, new byte[] { 3 });
                frame.sensors[1].behavior = (byte)(k > 100 && k % 2 == 1 ? 8 : 0);
                rig.Send(frame);
            }
            string folder = Folder();
            WithZenity("echo '" + folder + "'", filter.ChangeSaveDestination);
            filter.SaveToDestination();
            Assert.Contains("Left down=2,", File.ReadAllText(Path.Combine(folder, "performance_report.benchmark")));
        }

        // A dialog that exits with 1, even having printed a path, changes neither the model nor
        // the report folder, which the folder dialog was started in.
        [Fact]
        public void DialogThatFailsChangesNeitherModelNorReportFolder()
        {
            var filter = PerformanceTest();
            string folder = Folder(), other = Folder(), picked = Path.Combine(other, "new.sav");
            WithZenity("echo '" + folder + "'", filter.ChangeSaveDestination);
            File.WriteAllText(Model, "current");
            File.WriteAllText(picked, "new");

            Assert.Equal("--file-selection\n--directory\n--filename=" + folder + "/\n", WithZenity("echo '" + other + "'; exit 1", filter.ChangeSaveDestination));
            WithZenity("echo '" + picked + "'; exit 1", new GameObject("Selector").AddComponent<ML_modelSelector>().SelectNewModel);
            filter.SaveToDestination();

            Assert.Equal("current", File.ReadAllText(Model));
            Assert.True(File.Exists(Path.Combine(folder, "performance_report.benchmark")));
        }
    }
}
