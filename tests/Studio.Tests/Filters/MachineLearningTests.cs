/*
 * Tests of the studio's machine-learning parts: the brain's model loading, the word game's word
 * list, the research predictor panel and the python-run pose predictor. Each test resets the
 * player first, and the component tests build their object inactive, fill its fields, then
 * activate it and tick, so startup sees the test's settings. Files and folders the tests create on
 * disk, in StreamingAssets or a temp folder, are removed in finally blocks, where the log handler
 * and PYTHONPATH are also put back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using SmartsuitPosePredictor;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests.Filters
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, which these tests need since they
    /// share the static Player and statics such as BrainBehavior.I and Predictor._initialized.
    /// </summary>
    [Collection("Player")]
    public class MachineLearningTests
    {
        // The brain loads each model of its settings from StreamingAssets/Studio/Models; where
        // TensorFlow cannot import the graph the error is logged and the studio still runs.
        [Fact]
        public void BrainLoadsItsModelsFromStreamingAssetsAndLogsWhatTensorFlowRefuses()
        {
            Player.Reset();
            // A random file name keeps this model apart from any other file in the models folder.
            string name = "brain-" + Guid.NewGuid().ToString("N") + ".pb";
            string model = Path.Combine(Application.streamingAssetsPath, "Studio", "Models", name);
            Directory.CreateDirectory(Path.GetDirectoryName(model));
            // Three arbitrary bytes are no graph TensorFlow can import, which brings about the
            // error the test looks for.
            File.WriteAllBytes(model, new byte[] { 1, 2, 3 });
            var logs = new List<(string text, LogType type)>();
            int thread = Environment.CurrentManagedThreadId;
            Application.LogCallback log = (text, stack, type) =>
            {
                // Only messages logged on the test's own thread are kept.
                if (Environment.CurrentManagedThreadId == thread)
                    logs.Add((text, type));
            };
            // The handler is taken off again in finally, so later tests don't add to this list.
            Application.logMessageReceived += log;
            try
            {
                var go = new GameObject("Brain");
                go.SetActive(false);
                var brain = go.AddComponent<BrainBehavior>();
                brain.machineLearningInitialized = ScriptableObject.CreateInstance<BoolVariable>();
                // modelPath is the bare file name; the Log message that must end with the full
                // path under StreamingAssets shows the brain joined the two.
                brain.models = new[] { new BrainBehavior.ModelSettings { modelPath = name, inputNode = "in", outputNode = "out" } };
                go.SetActive(true);
                Player.Tick(0.02f);

                // Startup must register this brain as the static instance, create a Brain and set
                // the flag even though the import failed.
                Assert.Same(brain, BrainBehavior.I);
                Assert.NotNull(brain.Brain);
                Assert.True(brain.machineLearningInitialized.Value);
                Assert.Contains(logs, l => l.type == LogType.Log && l.text.EndsWith(model));
                Assert.Contains(logs, l => l.type == LogType.Error && l.text.Contains("TensorFlow"));

                // Restart and destroy run while the handler is still attached and the model file
                // still exists.
                brain.RestartBrain();
                UnityEngine.Object.Destroy(go);
                Player.Tick(0.02f);
            }
            finally
            {
                Application.logMessageReceived -= log;
                File.Delete(model);
            }
        }

        // The word game of the pose predictions reads its words one a line from a text file; the
        // file's closing line break adds no blank word to guess.
        [Fact]
        public void WordGameTakesNoBlankWordFromTheFilesLastLineBreak()
        {
            Player.Reset();
            var go = new GameObject("WordGame");
            go.SetActive(false);
            var game = go.AddComponent<WordGame>();
            // The closing line break would leave a third, empty entry if the text were split
            // without dropping it; exactly two words are expected.
            game.textasset = new TextAsset("wave\nclap\n");
            go.SetActive(true);
            Player.Tick(0.02f);

            Assert.Equal(new[] { "wave", "clap" }, game.words);
        }

        // The research panel readies the pose predictor from a folder: it shows why when the
        // model file is absent, and "Success" once finalized_model.sav is there.
        [Fact]
        public void PredictorPanelShowsTheMissingModelThenSuccess()
        {
            Player.Reset();
            // A random folder name keeps runs apart; the whole folder is deleted in finally.
            string folder = Path.Combine(Path.GetTempPath(), "studio-predictor-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                var go = new GameObject("Predictor");
                go.SetActive(false);
                var panel = go.AddComponent<PredictorInitializer>();
                panel.msg = new GameObject("Message").AddComponent<Text>();
                panel.filesPath = new GameObject("Path").AddComponent<InputField>();
                go.SetActive(true);
                Player.Tick(0.02f);
                // Before any input the path field holds the user's Documents folder.
                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), panel.filesPath.text);

                panel.filesPath.text = folder;
                panel.Initialize();
                // The folder exists but is empty, so the predictor stays uninitialized and the
                // message names the missing file.
                Assert.False(Predictor._initialized);
                Assert.Contains("finalized_model.sav", panel.msg.text);

                panel.filesPath.text = Path.Combine(folder, "absent");
                panel.Initialize();
                // A path that does not exist gives a different message from a folder without the
                // model.
                Assert.Contains("Folder not found", panel.msg.text);

                File.WriteAllText(Path.Combine(folder, "finalized_model.sav"), "model");
                panel.filesPath.text = folder;
                panel.Initialize();
                // With finalized_model.sav in the folder, Initialize sets the static flag and
                // reports Success.
                Assert.True(Predictor._initialized);
                Assert.Equal("Success", panel.msg.text);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        // The research pose predictor: a model chosen with SetModelFile goes to
        // StreamingAssets/Studio/Research, python runs test.py there on it and the inputs, and the
        // model's prediction reaches the caller on the main thread through Dimon.
        [Fact]
        public void PosePredictorAnswersThePickledModelsPrediction()
        {
            Player.Reset();
            string folder = Path.Combine(Path.GetTempPath(), "studio-pose-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string model = Path.Combine(folder, "model.sav");
            // pose_model.py defines Nearest, whose predict returns, for each row, the pose name
            // whose point is nearest in Euclidean distance.
            File.WriteAllText(Path.Combine(folder, "pose_model.py"),
                "import math\n" +
                "class Nearest:\n" +
                "    def __init__(self, poses): self.poses = poses\n" +
                "    def predict(self, rows): return [min(self.poses, key=lambda p: math.dist(self.poses[p], r)) for r in rows]\n");
            string pythonPath = Environment.GetEnvironmentVariable("PYTHONPATH");
            // Child processes inherit this variable, so both python runs can import pose_model
            // from the temp folder.
            Environment.SetEnvironmentVariable("PYTHONPATH", folder);
            try
            {
                // The pickling run is waited for, so model.sav is complete before SetModelFile
                // takes it.
                using (var pickle = Process.Start("python", new[] { "-c", "import pickle, sys, pose_model; pickle.dump(pose_model.Nearest({'wave': [1, 2], 'still': [0, 0]}), open(sys.argv[1], 'wb'))", model }))
                    pickle.WaitForExit();
                PosePredictor.SetModelFile(model);
                // Dimon is added before Predict, so it is present when the answer is handed back.
                new GameObject("Dimon").AddComponent<Dimon>();
                string answer = null;
                // Input (1.5, 2) is 0.5 from wave at (1, 2) and 2.5 from still at (0, 0), so the
                // nearest pose is wave.
                PosePredictor.Predict(new List<double> { 1.5, 2 }, result => answer = result);
                // Ticks the player every 5 ms until the callback sets answer or 10 s have passed.
                for (var clock = Stopwatch.StartNew(); answer == null && clock.ElapsedMilliseconds < 10000; Thread.Sleep(5))
                    Player.Tick(0.01f);

                Assert.Equal("wave", answer?.Trim());
            }
            finally
            {
                // Restoring a null value removes the variable again when it was unset before the
                // test.
                Environment.SetEnvironmentVariable("PYTHONPATH", pythonPath);
                Directory.Delete(folder, true);
                // The copy SetModelFile leaves under StreamingAssets/Studio/Research is removed as
                // well.
                File.Delete(Path.Combine(Application.streamingAssetsPath, "Studio", "Research", "finalized_model.sav"));
            }
        }
    }
}
