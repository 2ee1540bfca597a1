/*
 * Checks end to end that making a snippet from a region writes a new take. The test records a
 * 40-frame take into a temporary project folder and builds the scene and explorer over that
 * folder. It loads the take into RawPlayback and calls MakeRecordingSnippet on a RegionPanel for a
 * 0.1 to 0.2 second region. It then reads the snippet back and compares its version and suit
 * frames with the frames sent.
 */
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Recording
{
    /// <summary>
    /// xUnit runs tests of one collection one at a time, which keeps these tests from resetting the
    /// shared static Player under each other.
    /// </summary>
    [Collection("Player")]
    public class RegionSnippetTests
    {
        // A region's "make snippet" writes the frames of the loaded take inside the region as a
        // new take named after the take and the region, in the current version, and adds its row
        // to the explorer.
        [Fact]
        public void RegionSnippetIsANewTakeOfTheRegionsFrames()
        {
            // A random folder under the temp path, with the data folder inside it, keeps files
            // from other runs out of the project.
            var root = Path.Combine(Path.GetTempPath(), "studio-snippet-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(folder);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            // RecordTake returns the frames it sent. The player is reset afterwards so the scene
            // below starts fresh.
            var sent = RecordTakeTests.RecordTake(folder, 40);
            Player.Reset();
            Input.ResetInputAxes();
            new GameObject("IO").AddComponent<IOWarehouseSetup>();
            var scene = RecordingScene.Build();
            scene.Solution.Value = new Solution { path = folder };
            scene.Project.Value = new ProjectFile { projectName = "Dance", exportFolder = "/Export" };
            var explorer = ExplorerTests.Explorer(scene);
            Player.RunFrames(1);
            explorer.OnSolutionSelected(scene.Solution.Value);
            // These frames let the explorer list the folder's takes, so the snippet's row can be
            // found later.
            Player.RunFrames(2);

            var take = StudioSerializer.ReadRecording(Path.Combine(folder, "take-1.srec"));
            // RawPlayback.currentRecording is static, so it is cleared again at the end of the
            // test.
            RawPlayback.currentRecording = take;
            var panelObject = new GameObject("Region");
            panelObject.SetActive(false);
            var panel = panelObject.AddComponent<RegionPanel>();
            panel.Init(0, new RecRegion { name = "jump", StartTime = 0.1f, EndTime = 0.2f });
            panel.MakeRecordingSnippet();
            Player.RunFrames(2);

            // The snippet's name joins the take name and the region name with a dash: take-1 and
            // jump give take-1-jump.srec.
            var path = Path.Combine(folder, "take-1-jump.srec");
            Assert.NotNull(ExplorerRow.GetRow(path));
            var snippet = StudioSerializer.ReadRecording(path);
            Assert.Equal(RecordingSerializer14.file_version, snippet.Version);
            int from = take.ssrInfo[0].GetFrameByTime(0.1f), to = take.ssrInfo[0].GetFrameByTime(0.2f);
            Assert.InRange(to - from, 9, 11);
            // Both end frames are kept, hence to - from + 1 frames from index from: with from = 10
            // and to = 20, that is frames 10 to 20, 11 in all.
            Assert.Equal(sent.Skip(from).Take(to - from + 1), Assert.Single(snippet.ssrInfo).rawData);
            RawPlayback.currentRecording = null;
            Player.Quit();
        }
    }
}
