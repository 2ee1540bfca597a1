/*
 * Checks that the autoload component restores the last session once the UI finishes loading. With
 * the autoload setting on and a stored project folder and take path, it selects the matching
 * solution from the studio settings' list and loads that take into raw playback. Quitting the
 * player then writes the camera position into the stored camera transform. A take is recorded
 * first with the shared recording helper, and a reset follows, so the autoload run starts from the
 * saved settings alone.
 */
using System.IO;
using FenroVik;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Setting = NorreNix.SolutionSettingsManager.Setting;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class AutoLoadTests
    {
        // With the special setting studio_autoload_last_project, once the UI has loaded the last
        // project (when it is in the project list) becomes the current one and its last take is
        // loaded for playback; the camera pose is saved when the studio closes.
        [Fact]
        public void LastProjectAndTakeAreReloadedWhenTheSpecialSettingIsOn()
        {
            // A fresh random temp folder per run means the recorder's first take in it is take-1,
            // which the path built below relies on.
            var root = Path.Combine(Path.GetTempPath(), "studio-autoload-" + Path.GetRandomFileName());
            var folder = Path.Combine(root, "Dance");
            Directory.CreateDirectory(folder);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            RecordTakeTests.RecordTake(folder, 20);
            Player.Reset();
            var take = Path.Combine(folder, "take-1" + RecInfo.extension);
            SolutionSettingsManager.SetBool(Setting.studio_autoload_last_project, true);
            SolutionSettingsManager.SetString(Setting.studio_last_project, folder);
            SolutionSettingsManager.SetString(Setting.studio_last_recording, take);

            var scene = RecordingScene.Build();
            PlaybackTests.PlaybackScene();
            CameraNavigation.I.transform.position = new Vector3(1, 2, 3);
            var settings = ScriptableObject.CreateInstance<StudioSettingsVariable>();
            settings.Value = new StudioSettings();
            // The unrelated "Other" entry comes first, so the final Assert.Same on index 1 shows
            // the solution is matched by path and not simply taken from the head of the list.
            settings.Value.solutions.Add(new Solution { path = Path.Combine(root, "Other") });
            settings.Value.solutions.Add(new Solution { path = folder });
            var autoload = new GameObject("Autoload").AddComponent<LoadLastProjectRecording>();
            autoload.currentSolution = scene.Solution;
            autoload.settings = RecordingScene.Reference<StudioSettingsReference>(settings);
            // Await continuations come back to the frame loop, as in the player.
            var runnerContext = System.Threading.SynchronizationContext.Current;
            // The runner's context is saved first so the finally block can put it back for the
            // other tests that share the "Player" collection.
            System.Threading.SynchronizationContext.SetSynchronizationContext(Player.Context);
            var loading = UI_Loader.LoadingProgress;
            try
            {
                // While progress is 0.5 the component must not switch yet. Two frames give it the
                // chance to act early, which the NotEqual check would catch.
                UI_Loader.LoadingProgress = 0.5f;
                Player.RunFrames(2);
                Assert.NotEqual(folder, scene.Solution.Value.path);
                UI_Loader.LoadingProgress = 1;
                var clock = System.Diagnostics.Stopwatch.StartNew();
                // Loading runs asynchronously, so frames are ticked at 20 ms until playback has a
                // recording. The 2.5 s cap stops a failing load from hanging the test, and the
                // assertions after the loop report such a failure.
                while (RawPlayback.currentRecording == null && clock.ElapsedMilliseconds < 2500)
                {
                    Player.Tick(0.02f);
                    System.Threading.Thread.Sleep(5);
                }
            }
            finally
            {
                // Both globals are restored even when the loop throws, so later tests see the
                // original loading progress and synchronization context.
                UI_Loader.LoadingProgress = loading;
                System.Threading.SynchronizationContext.SetSynchronizationContext(runnerContext);
            }

            Assert.Same(settings.Value.solutions[1], scene.Solution.Value);
            Assert.Equal(take, RawPlayback.currentRecording?.fullpath);
            Player.Quit();
            // The camera was moved to (1, 2, 3) before loading, so z:3 in the stored transform
            // shows that the position saved on quit came from that camera.
            Assert.Contains("field:z:3", SolutionSettingsManager.GetString(Setting.studio_last_camera_transform));
        }
    }
}
