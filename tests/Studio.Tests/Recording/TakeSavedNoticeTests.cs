/*
 * Checks when a saved take produces a notice in the left notification list. The test builds the
 * scene with the explorer hidden and feeds two flushes to a RecordingNotifCaller. It then reads
 * the notices' text, newest first. Next it locks the explorer open, ticks until the notices close,
 * and checks that a further flush adds none.
 */
using System.IO;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class TakeSavedNoticeTests
    {
        // With the recordings explorer hidden (browser not locked), a saved take gets a notice
        // on the left naming the take relative to the project, its start cut when too long. When
        // the explorer is locked open, pending notices close and new takes get none.
        [Fact]
        public void SavedTakeGetsANoticeUntilTheExplorerOpens()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-notice-" + Path.GetRandomFileName());
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            Input.ResetInputAxes();
            var scene = RecordingScene.Build();
            scene.Solution.Value = new Solution { path = Path.Combine(root, "Dance") };
            var notices = RecordingListTests.Notices<NotificationManagerLeft>();

            var explorer = ExplorerTests.Explorer(scene);

            var caller = new GameObject("Notices").AddComponent<RecordingNotifCaller>();
            caller.currentSolution = scene.Solution;
            Player.RunFrames(2);
            // A hidden explorer is the state in which a flush produces a notice.
            Assert.False(explorer.Showing);

            // Gives each take a full path under the solution folder, so the notice can show the
            // path relative to the project.
            RecInfo Take(string relative) => new RecInfo { fullpath = Path.Combine(scene.Solution.Value.path, relative) };
            caller.OnFlush(Take(Path.Combine("scene-1", "take-1.srec")));
            // A 70-character folder name makes the relative path longer than 64 characters, so its
            // notice is cut.
            var longName = Path.Combine("scene-1", new string('g', 70), "take-2.srec");
            caller.OnFlush(Take(longName));
            Player.RunFrames(1);
            Assert.Equal(2, notices.container.childCount);
            // Child 0 is the newest notice, the one for the second flush.
            var newest = notices.container.GetChild(0).GetComponent<Notification>();
            // The notice keeps the last 64 characters after "... " and wraps them in quotes. The
            // first take's shorter path is shown whole.
            Assert.Equal("\"... " + longName.Substring(longName.Length - 64) + "\"", newest.Text);
            var first = notices.container.GetChild(1).GetComponent<Notification>();
            Assert.Equal("\"" + Path.Combine("scene-1", "take-1.srec") + "\"", first.Text);

            explorer.ToggleLock(0);
            // Ticks at most 30 times, 0.6 seconds of player time, and stops as soon as no notice
            // is left.
            for (int i = 0; i < 30 && notices.container.childCount > 0; i++)
                Player.Tick(0.02f);
            Assert.True(explorer.Showing);
            Assert.Equal(0, notices.container.childCount);
            caller.OnFlush(Take("take-3.srec"));
            Assert.Equal(0, notices.container.childCount);
            Player.Quit();
        }
    }
}
