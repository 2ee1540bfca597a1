/*
 * Runs a shared neural network over a sliding window of per-frame pose features to estimate action
 * probabilities for each frame, and draws those probabilities and the raw features as graphs.
 * Start builds the input generator, creates the static network once, hashes the model file and
 * sizes the probability store: ten slots for a live actor, one per frame otherwise. AfterFrame
 * predicts on even frames and copies the previous result on odd frames. During preprocessing it
 * predicts only when the stored model hash differs from the current file's hash, and
 * EndProprocessing records the new hash. Smooth and ExportPredictions post-process the stored
 * per-frame results, and FilterGraph is a fixed-size, time-stamped graph series.
 */
namespace Jalvorix.Smartsuit.Studio.Filters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Exporters.ML.Generators;
    using JetBrains.Annotations;
    using Studio;
    using Studio.Exporters.ML;
    using UnityEngine;

    [Serializable]
    public class PoseEstimatorFilter : Filter, IPoseEstimatorFilter, IFilterFeatures
    {
        /// <summary>
        /// Live actors keep only this many recent results, and AfterFrame puts the newest in the
        /// last slot.
        /// </summary>
        private const int LiveProbabilitiesBufferSize = 10;

        [FilterParam(Title = "Export name")]
        public string exportFilename;
        
        /// <summary>
        /// Node names and model file passed to NativeMultiBrain. modelPath is also the file that
        /// ModelMD5 hashes under the streaming Studio/Models folder.
        /// </summary>
        private BrainBehavior.ModelSettings Settings { get; } = new BrainBehavior.ModelSettings
        {
            inputNode = "lstm_1_input",
            outputNode = "dense_2/Softmax",
            modelPath = "guro2.pb"
        };
        
        /// <summary>
        /// Probability above which a column turns green and the GUI label shows the action name.
        /// </summary>
        [FilterParam(Title = "Threshold")]
        public float threshold = 0.92f;

        [FilterParam(Title = "Settings")]
        public FilterSettings settings;

        private Studio.Exporters.ML.Generators.PoseEstimatorInputGenerator _inputGenerator;

        /// <summary>
        /// One entry per frame for playback, or LiveProbabilitiesBufferSize recent entries for a
        /// live actor. GetColumnHeight, Smooth and ExportPredictions index it by frame.
        /// </summary>
        public ActionProbabilities[] allProbabilities;
        
        public override int CurveCount { get; } = 9;

        private List<GraphWrapper> allGraphs = new List<GraphWrapper>();

        private List<List<float>> inputForGraph = new List<List<float>>();

        [FilterParam(Title = "Smooth radius")]
        public int smoothRadius = 3;

        public override bool IsPreprocessable { get; } = true;
        public override bool UseFilling() => true;

        public override string GetCurveName(int i)
        {
            var action = (DynamicAction) i;
            return $"{action}";
        }

        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return GetColumnHeight(index, relativeColumn) > threshold ? Colors.Green : Colors.Red;
        }

        /// <summary>
        /// Converts a relative position on the timeline to a frame and clamps it into
        /// 0..TotalFrames-1. It then returns that frame's probability for the action whose enum
        /// value equals index.
        /// </summary>
        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            var frame = GetFrameByRelativeTime(relativeColumn);
            frame = Mathf.Clamp(frame, 0, TotalFrames - 1);
            var action = (DynamicAction) index;
            return allProbabilities[frame][action];
        }
        
        protected override void Start()
        {
            _inputGenerator = new Studio.Exporters.ML.Generators.PoseEstimatorInputGenerator(FilteredActor.Actor);

            // The network is static, so the first filter to start creates it and later instances
            // reuse it.
            if (Brain == null)
            {
                Debug.Log("Initializing Gyro Pose predictor brain");
                Brain = new NativeMultiBrain(Settings);
            }

            // newModelHash is compared with the serialized model_hash to decide whether
            // preprocessing must predict again.
            newModelHash = ModelMD5();
            Debug.Log($"<color=green>{model_hash} == {newModelHash} = {model_hash == newModelHash}</color>");

            // Live actors get a fixed window. A playback array is replaced only when it is missing
            // or sized for a different frame count, so stored predictions of the same length are
            // kept.
            if (FilteredActor.Actor.isLive)
            {
                allProbabilities = new ActionProbabilities[LiveProbabilitiesBufferSize];
            }
            else if (allProbabilities == null || allProbabilities.Length != TotalFrames)
            {
                allProbabilities = new ActionProbabilities[TotalFrames];
            }

            if (FilteredActor.Actor.isPlayback)
            {
                var headerString = new StringBuilder();
                var pei = new Studio.Exporters.ML.Generators.PoseEstimatorInputGenerator(FilteredActor.Actor);
                pei.AppendHeaderString(headerString);
                // The header is split on commas, and graph i takes entry i + 1, so the first entry
                // names no graph. A header "t,a,b" would name the graphs "a" and "b".
                var allEntries = headerString.ToString().Split(',');

                for (int i = 0; i < PoseEstimatorInputGenerator.FrameInputSize; i++)
                {
                    var graph = new GraphWrapper(allEntries[i + 1], TotalFrames, Colors.Random, Duration, false);
                    allGraphs.Add(graph);
                    Graphs.Add(graph);
                }
                
                Debug.LogError($"Graphs? {Graphs.Count}");
            }
        }

        public override void EndProprocessing()
        {
            base.EndProprocessing();

            // An unchanged hash means no prediction ran during this pass, so there is nothing new
            // to record.
            if (newModelHash == model_hash) return;

            model_hash = ModelMD5();
            Save();
        }

        private string ModelMD5()
        {
            string modelPath = CrossPlatform.PathStreaming("Studio", "Models", Settings.modelPath);
            // The digest is written as lowercase hex with BitConverter's dashes removed, so bytes
            // 0A 1B become "0a1b".
            using var md5 = MD5.Create();
            using var stream = File.OpenRead(modelPath);
            return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
        }

        [FilterFunc(Title = "Export predictions")]
        [UsedImplicitly]
        public void ExportPredictions()
        {
            // Writes one bracketed, comma-separated line of invariant-culture probabilities per
            // frame. The Length decrements drop each line's trailing comma and the final newline.
            var sb = new System.Text.StringBuilder();
            foreach (var actionProb in allProbabilities)
            {
                sb.Append("[");
                foreach (var prob in actionProb.probabilities)
                {
                    sb.Append(prob.probability.ToString(CultureInfo.InvariantCulture)).Append(",");
                }
                sb.Length--;
                sb.Append("]\n");
            }
            sb.Length--;

            File.WriteAllText(exportFilename, sb.ToString());
        }

        [FilterFunc(Title = "Smooth predictions")]
        [UsedImplicitly]
        public void Smooth()
        {
            // Averages each action over the frames currentFrame - smoothRadius up to currentFrame
            // + smoothRadius - 1, counting only frames inside the clip. With radius 3 at frame 0,
            // that is frames 0 to 2, so divisor is 3.
            if (smoothRadius < 0) smoothRadius = Mathf.Abs(smoothRadius);
            ActionProbabilities[] smoothedProbs = new ActionProbabilities[TotalFrames];

            for (int currentFrame = 0; currentFrame < TotalFrames; currentFrame++)
            {
                ActionProbabilities accumulatedProbabilities = new ActionProbabilities();

                int divisor = 0;
                for (int f = -smoothRadius; f < smoothRadius; f++)
                {
                    if (currentFrame + f >= 0 && currentFrame + f < TotalFrames)
                    {
                        divisor++;
                        for (int i = 0; i < 9; i++)
                        {
                            accumulatedProbabilities[(DynamicAction) i] +=
                                allProbabilities[currentFrame + f][(DynamicAction) i];
                        }
                    }
                }

                // Reached only when smoothRadius is 0. The window is then empty and the frame
                // keeps its unsmoothed value.
                if (divisor == 0)
                {
                    smoothedProbs[currentFrame] = allProbabilities[currentFrame];
                    continue;
                }

                for (int i = 0; i < 9; i++)
                {
                    accumulatedProbabilities[(DynamicAction) i] /= divisor;
                }
                smoothedProbs[currentFrame] = accumulatedProbabilities;
            }

            allProbabilities = smoothedProbs;
            DirtyBrush();
        }

        public string model_hash;
        private string newModelHash;

        private List<Frame> frameBuffer = new List<Frame>();
        private List<float[]> inputBuffer = new List<float[]>();
        /// <summary>
        /// Live actors always predict. Playback predicts only during preprocessing, only when the
        /// model file changed since model_hash was recorded, and only once the network exists.
        /// </summary>
        private bool Predict => FilteredActor.Actor.isLive || (Preprocessing && model_hash != newModelHash && Brain != null);
        private static NativeMultiBrain Brain = null;
        
        /// <summary>
        /// Length of the input window fed to the network. It is counted in even frames, since only
        /// those add entries.
        /// </summary>
        private const int timeSteps = 20;
        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            if (!Predict) return;

            if (FilteredActor.Actor.isPlayback)
            {
                // A new playback pass empties frameBuffer at frame 0.
                if (currentFrame == 0)
                {
                    frameBuffer.Clear();
                }
            }

            ActionProbabilities newProbabilities;

            // Odd frames skip the network and copy the previous result: the last live slot, or
            // frame currentFrame - 1. They also redraw the graphs from the newest stored input, so
            // an even frame must have run first to fill inputBuffer.
            if (currentFrame % 2 == 1)
            {
                newProbabilities = new ActionProbabilities();
                for (int i = 0; i < 9; i++)
                {
                    newProbabilities[(DynamicAction) i] = FilteredActor.Actor.isLive
                        ? allProbabilities[LiveProbabilitiesBufferSize - 1][(DynamicAction) i]
                        : allProbabilities[currentFrame - 1][(DynamicAction) i];
                }
                
                for (int i = 0; i < allGraphs.Count && i < inputBuffer[inputBuffer.Count - 1].Length; i++)
                {
                    allGraphs[i].SetValue(currentFrame, inputBuffer[inputBuffer.Count-1][i], time);
                }
            }//if (currentFrame % 2 == 1)
            else
            {
            
                frameBuffer.Add(frame);

                // Both buffers are trimmed from the front, so each holds at most timeSteps
                // entries, oldest first.
                while (frameBuffer.Count > timeSteps)
                {
                    frameBuffer.RemoveAt(0);
                }

                var inputForFrame = _inputGenerator.GetFrameInput(FilteredActor.Actor);
                for (int i = 0; i < inputForFrame.Length && i < allGraphs.Count; i++)
                {
                    allGraphs[i].SetValue(currentFrame, inputForFrame[i], time);
                }

                inputBuffer.Add(inputForFrame);

                while (inputBuffer.Count > timeSteps)
                {
                    inputBuffer.RemoveAt(0);
                }

                float[,,] nnInput = new float[1, timeSteps, PoseEstimatorInputGenerator.FrameInputSize];
            
                // Steps past the end of the buffer repeat its newest entry. With three entries,
                // steps 0 to 2 take entries 0 to 2, and steps 3 to 19 all take entry 2.
                for (int currentTimeStep = 0; currentTimeStep < timeSteps; currentTimeStep++)
                {
                    int i = Mathf.Min(currentTimeStep, inputBuffer.Count - 1);
                    var timeStepFrame = inputBuffer[i];
                    for (int k = 0; k < timeStepFrame.Length; k++)
                    {
                        nnInput[0, currentTimeStep, k] = timeStepFrame[k];
                    }
                }
            
                var result = Brain.Predict(nnInput);
            
                // The first seven network outputs are stored under the named actions; the other
                // actions are not set here.
                newProbabilities = new ActionProbabilities
                {
                    [DynamicAction.Idle] = result[0],
                    [DynamicAction.Slide] = result[1],
                    [DynamicAction.BackKick] = result[2],
                    [DynamicAction.StandUp] = result[3],
                    [DynamicAction.ChickenDance] = result[4],
                    [DynamicAction.Mbappe] = result[5],
                    [DynamicAction.SitDown] = result[6],
                };
            } //else at model predict

            // For a live actor the new result lands in the last slot, which Probabilities() reads.
            // Playback stores it under its frame index.
            if (FilteredActor.Actor.isLive)
            {
                for (int i = LiveProbabilitiesBufferSize - 1; i > 0 ; --i)
                {
                    allProbabilities[i - 1] = allProbabilities[i];
                }

                allProbabilities[LiveProbabilitiesBufferSize - 1] = newProbabilities;
            }
            else
            {
                allProbabilities[currentFrame] = newProbabilities;
            }
        }

        protected override void OnGUI()
        {
            base.OnGUI();
            // When the most probable action beats threshold, shows its name and value with four
            // decimals; otherwise shows a dash. The text is centred horizontally below a 100-pixel
            // gap.
            if (settings.displayText)
            {
                GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.BeginVertical();

                GUIStyle bigStyle = new GUIStyle();
                bigStyle.fontSize = 40;
                bigStyle.normal.textColor = Color.white;
                bigStyle.alignment = TextAnchor.MiddleCenter;

                GUILayout.Space(100);
                var action = Probabilities().GetMostProbable();
                GUILayout.Label(Probabilities()[action] > threshold
                        ? $"{action}\n({Probabilities()[action]:0.0000}%)"
                        : " - ",
                    bigStyle);

                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.EndArea();
            }
        }

        public ActionProbabilities Probabilities()
        {
            if (!FilteredActor.Actor.isLive)
            {
                return allProbabilities[CurrentFrame];
            }
            else
            {
                return allProbabilities[LiveProbabilitiesBufferSize-1];
            }
        }

        /// <summary>
        /// The live store holds only recent results rather than one per frame, so per-frame access
        /// throws for live actors.
        /// </summary>
        public ActionProbabilities Probabilities(int frame)
        {
            if (FilteredActor.Actor.isLive)
            {
                throw new UnityException("Can't access frame probabilities for actor.");
            }

            return allProbabilities[frame];
        }

        public struct FilterSettings
        {
            public bool displayText;
        }
    }

    /// <summary>
    /// Graph series with one value and one timestamp per slot, both sized at construction.
    /// </summary>
    public class FilterGraph : IGraphBrush
    {
        public string ID { get; }

        private float[] values;
        private float[] timestamps;

        private Color color;

        private float totalTime;
        public float TotalTime => totalTime;

        public int TotalSamples => values.Length;

        private uint refreshId;

        public FilterGraph(string id, int size, Color color, float totalTime)
        {
            ID = id;
            this.color = color;
            this.totalTime = totalTime;
            values = new float[size];
            timestamps = new float[size];
        }

        /// <summary>
        /// index must be below the size given to the constructor. Each call bumps refreshId, which
        /// RefreshID returns so a change can be noticed.
        /// </summary>
        public void SetValue(int index, float value, float time)
        {
            values[index] = value;
            timestamps[index] = time;
            refreshId++;
        }

        public float GetColumnHeight(uint index, float relativeColumn)
        {
            // Scales the relative column by the last slot's timestamp and searches for the nearest
            // stored time. A last timestamp of 10 with relativeColumn 0.25 looks for 2.5. The
            // search expects timestamps in ascending order, and its result is clamped into the
            // array.
            var localTime = timestamps[timestamps.Length - 1] * relativeColumn;

            int foundIndex = SearchUtils.FindIndexApproximateBinarySearch(timestamps, localTime);
            foundIndex = Mathf.Clamp(foundIndex, 0, values.Length - 1);

            return values[foundIndex];
        }

        public Color32 GetColumnColor(uint index, float relativeColumn)
        {
            return color;
        }

        public bool UseFilling() => false;

        public uint RefreshID()
        {
            return refreshId;
        }

        public float ZeroHeight() => 0;
        public string AsValue() => "";

        public Color LabelColor => color;
    }
}
