using System;
using System.Collections.Generic;
using System.IO;
using Jalvorix.Smartsuit.Studio;
using SmartsuitPosePredictor;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Studio.Tests.Filters
{
    [Collection("Player")]
    public class MachineLearningTests
    {
        // The brain loads each model of its settings from StreamingAssets/Studio/Models; where
        // TensorFlow cannot import the graph the error is logged and the studio still runs.
        [Fact]
        public void BrainLoadsItsModelsFromStreamingAssetsAndLogsWhatTensorFlowRefuses()
        {
            Player.Reset();
            string name = "brain-" + Guid.NewGuid().ToString("N") + ".pb";
            string model = Path.Combine(Application.streamingAssetsPath, "Studio", "Models", name);
            Directory.CreateDirectory(Path.GetDirectoryName(model));
            File.WriteAllBytes(model, new byte[] { 1, 2, 3 });
            var logs = new List<(string text, LogType type)>();
            int thread = Environment.CurrentManagedThreadId;
            Application.LogCallback log = (text, stack, type) =>
            {
                if (Environment.CurrentManagedThreadId == thread)
                    logs.Add((text, type));
            };
            Application.logMessageReceived += log;
            try
            {
                var go = new GameObject("Brain");
                go.SetActive(false);
                var brain = go.AddComponent<BrainBehavior>();
                brain.machineLearningInitialized = ScriptableObject.CreateInstance<BoolVariable>();
                brain.models = new[] { new BrainBehavior.ModelSettings { modelPath = name, inputNode = "in", outputNode = "out" } };
                go.SetActive(true);
                Player.Tick(0.02f);

                Assert.Same(brain, BrainBehavior.I);
                Assert.NotNull(brain.Brain);
                Assert.True(brain.machineLearningInitialized.Value);
                Assert.Contains(logs, l => l.type == LogType.Log && l.text.EndsWith(model));
                Assert.Contains(logs, l => l.type == LogType.Error && l.text.Contains("TensorFlow"));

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

        // The research panel readies the pose predictor from a folder: it shows why when the
        // model file is absent, and "Success" once finalized_model.sav is there.
        [Fact]
        public void PredictorPanelShowsTheMissingModelThenSuccess()
        {
            Player.Reset();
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
                Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), panel.filesPath.text);

                panel.filesPath.text = folder;
                panel.Initialize();
                Assert.False(Predictor._initialized);
                Assert.Contains("finalized_model.sav", panel.msg.text);

                panel.filesPath.text = Path.Combine(folder, "absent");
                panel.Initialize();
                Assert.Contains("Folder not found", panel.msg.text);

                File.WriteAllText(Path.Combine(folder, "finalized_model.sav"), "model");
                panel.filesPath.text = folder;
                panel.Initialize();
                Assert.True(Predictor._initialized);
                Assert.Equal("Success", panel.msg.text);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
