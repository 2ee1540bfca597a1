/*
 * Checks that ProjectRecordingsInfoManager fills a RecordingInfoDataSource with the take headers
 * of the folder held by a SolutionVariable. Each take is made by recording one with
 * RecordTakeTests and copying the file, so every entry carries the same header. The headers are
 * read on the thread pool, so each test installs Player.Context as the synchronization context and
 * ticks the player until the list reaches the expected count or two seconds pass. The test
 * runner's own context is restored afterwards.
 */
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using Studio.Scripts.Recordings;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class RecordingListTests
    {
        // The notice manager as the scene has it, kept inactive after Awake so that its layout
        // (bound to the recorder panel) does not run; notices are made from its template into
        // a container of their own.
        internal static T Notices<T>() where T : NotificationManager
        {
            var go = new GameObject("Notifications");
            var manager = go.AddComponent<T>();
            // The component was added to an active object, so Awake has already run when the
            // object is switched off.
            go.SetActive(false);
            var template = new GameObject("Notification");
            // The template stays inactive; it only serves as the source that notices are made
            // from.
            template.SetActive(false);
            template.AddComponent<RectTransform>();
            var notice = manager.notificationTemplate = template.AddComponent<Notification>();
            GameObject Child(string name)
            {
                var child = new GameObject(name);
                child.transform.SetParent(template.transform);
                return child;
            }
            notice.notifText = Child("Text").AddComponent<TMPro.TextMeshProUGUI>();
            notice.underline = Child("Underline").AddComponent<UnityEngine.UI.Image>();
            notice.img = Child("Image").AddComponent<UnityEngine.UI.Image>();
            notice.group = template.AddComponent<CanvasGroup>();
            notice.loadingIndicatorContainer = Child("Loading");
            notice.imgIndicatorContainer = Child("ImageIndicator");
            // Both times are set to 0.05 s, five of the tests' 0.01 s ticks.
            notice.showTime = notice.minimizeTime = 0.05f;
            // The container is its own object, not a child of the manager or the template.
            manager.container = new GameObject("Container").AddComponent<RectTransform>();
            return manager;
        }

        // When the project changes, the recording list is refilled with the header of every .srec
        // take in the project's folders, read on the thread pool.
        [Fact]
        public void ProjectChangeListsTheHeadersOfItsTakes()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-list-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            // The nested group-1 folder puts a copied take two levels below the project folder, so
            // the scan must go into subfolders.
            Directory.CreateDirectory(Path.Combine(folder, "scene-1", "group-1"));
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            Notices<NotificationManager>();
            RecordTakeTests.RecordTake(Path.Combine(folder, "scene-1"), 20);
            var take = Path.Combine(folder, "scene-1", "take-1" + RecInfo.extension);
            var nested = Path.Combine(folder, "scene-1", "group-1", "take-2" + RecInfo.extension);
            // The copy has a header identical to the original's, which the comparison of both
            // entries below relies on.
            File.Copy(take, nested);
            // The list expected below holds only the two takes, so this non-.srec file must be
            // skipped.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a take");

            var go = new GameObject("Recordings");
            // The manager's object stays inactive while its private fields are wired, so it starts
            // with both the list and the solution variable already set.
            go.SetActive(false);
            var list = ScriptableObject.CreateInstance<RecordingInfoDataSource>();
            var solution = ScriptableObject.CreateInstance<SolutionVariable>();
            var manager = go.AddComponent<ProjectRecordingsInfoManager>();
            Scene.Wire(manager, "_recordingsInfo", list);
            Scene.Wire(manager, "_currentSolution", solution);
            go.SetActive(true);
            Player.RunFrames(1);

            // Await continuations come back to the frame loop, as in the player.
            var runnerContext = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(Player.Context);
            try
            {
                // Assigning the value is the project change that the manager reacts to.
                solution.Value = new Solution { path = folder };
                var clock = System.Diagnostics.Stopwatch.StartNew();
                // The 1 ms sleep gives the pool threads time between ticks; the 2 s limit ends the
                // loop if the list never reaches two entries.
                while (list.Data.Count < 2 && clock.ElapsedMilliseconds < 2000)
                {
                    Player.Tick(0.01f);
                    System.Threading.Thread.Sleep(1);
                }
            }
            finally
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(runnerContext);
            }

            // The take in scene-1 comes before the one in group-1 below it.
            Assert.Equal(new[] { take, nested }, list.Data.Select(r => r.filepath));
            var header = list.Data[0].Info;
            Assert.Equal(1, header.suits);
            // The header's length must equal the Duration that RecInfo.Load reports for the same
            // file.
            Assert.Equal(RecInfo.Load(take).Duration, header.recordingLength);
            Assert.Equal(header, list.Data[1].Info);
            Player.Quit();
        }
        // A project switch during a scan stops the older scan, so the list holds only the new
        // project's takes; takes created or deleted later are added or removed.
        [Fact]
        public void ListFollowsTheCurrentProjectAndItsNewAndDeletedTakes()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-list-switch-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "A"));
            Directory.CreateDirectory(Path.Combine(root, "B"));
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            Notices<NotificationManager>();
            // A is given one recorded take and two copies, three in all, while B gets two copies
            // named jump and walk.
            RecordTakeTests.RecordTake(Path.Combine(root, "A"), 20);
            var take = Path.Combine(root, "A", "take-1" + RecInfo.extension);
            foreach (var name in new[] { "A/take-2", "A/take-3", "B/jump", "B/walk" })
                File.Copy(take, Path.Combine(root, name + RecInfo.extension));

            var go = new GameObject("Recordings");
            go.SetActive(false);
            var list = ScriptableObject.CreateInstance<RecordingInfoDataSource>();
            var solution = ScriptableObject.CreateInstance<SolutionVariable>();
            var manager = go.AddComponent<ProjectRecordingsInfoManager>();
            Scene.Wire(manager, "_recordingsInfo", list);
            Scene.Wire(manager, "_currentSolution", solution);
            go.SetActive(true);
            Player.RunFrames(1);

            var runnerContext = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(Player.Context);
            void Wait(int count)
            {
                var clock = System.Diagnostics.Stopwatch.StartNew();
                while (list.Data.Count != count && clock.ElapsedMilliseconds < 2000)
                {
                    Player.Tick(0.01f);
                    System.Threading.Thread.Sleep(1);
                }
                // Once the count is reached, 20 more ticks let any late result from a stopped scan
                // arrive, so an extra entry would show up in the assertions.
                for (int i = 0; i < 20; i++)
                    Player.Tick(0.01f);
            }
            try
            {
                // A is replaced by B straight away, while A's scan has had no chance to finish;
                // none of A's three takes may appear in the list.
                solution.Value = new Solution { path = Path.Combine(root, "A") };
                solution.Value = new Solution { path = Path.Combine(root, "B") };
                Wait(2);
                Assert.Equal(new[] { "jump", "walk" }, list.Data.Select(r => Path.GetFileNameWithoutExtension(r.filepath)));

                var created = Path.Combine(root, "B", "run" + RecInfo.extension);
                File.Copy(take, created);
                // The new take's header is also read off the frame loop, so the test waits for a
                // third entry, which is appended at the end.
                manager.RecordingCreated(new RecInfo { fullpath = created });
                Wait(3);
                Assert.Equal(created, list.Data[2].filepath);
                Assert.Equal(1, list.Data[2].Info.suits);
                // The assertion follows without waiting, so the removal must take effect at once,
                // and the remaining entries keep their order.
                manager.RecordingDeleted(Path.Combine(root, "B", "jump" + RecInfo.extension));
                Assert.Equal(new[] { "walk", "run" }, list.Data.Select(r => Path.GetFileNameWithoutExtension(r.filepath)));
            }
            finally
            {
                // The runner's context is restored even when an assertion fails.
                System.Threading.SynchronizationContext.SetSynchronizationContext(runnerContext);
            }
            Player.Quit();
        }
    }
}
