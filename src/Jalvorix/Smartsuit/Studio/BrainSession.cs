/*
 * Wraps one TensorFlow graph and session loaded from a model file, whose path is built from
 * Studio, Models and the settings' modelPath. Predict runs the configured input node and output
 * node, and it flattens the 2-D result row by row. The constructor loads the model, Predict may
 * run repeatedly, and Shutdown closes the session.
 */
using System;
using System.Linq;
using System.IO;
using TensorFlow;
using Jalvorix;
using UnityEngine;


namespace Jalvorix.Smartsuit.Studio
{
    public class BrainSession 
    {
        TFGraph graph;
        TFSession session;
        BrainBehavior.ModelSettings settings;

        public BrainSession(BrainBehavior.ModelSettings settings)
        {
            this.settings = settings;
            graph = new TFGraph();
            try
            {
                UnityEngine.Debug.Log("Loading model: " + CrossPlatform.PathStreaming("Studio", "Models", settings.modelPath));
                var model = File.ReadAllBytes(CrossPlatform.PathStreaming("Studio", "Models", settings.modelPath));
                // An empty prefix keeps the imported operation names exactly as inputNode and
                // outputNode name them.
                graph.Import(model, "");
                // If reading or importing fails, the error is only logged and session stays null.
                session = new TFSession(graph);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message);
                UnityEngine.Debug.LogError(e.StackTrace);
            }
        }

        public void Shutdown()
        {
            // The null check covers a model that failed to load.
            if (session != null)
                session.CloseSession();
        }

        public float[] Predict(float[,,] inputData)
        {
            var runner = session.GetRunner();

            // make input TFTensor from float[,,]
            var inputTensor = (TFTensor)(Array)inputData;

            // graph[name][0] takes the first output of the named operation.
            runner.AddInput(graph[settings.inputNode][0], inputTensor);
            runner.Fetch(graph[settings.outputNode][0]);
            var output = runner.Run();

            // fetch the results from output:
            float[,] result = (float[,])output[0].GetValue(jagged: false);
            // Example: a 2x3 result gives 6 floats, ordered [0,0],[0,1],[0,2],[1,0],[1,1],[1,2].
            var signsArray = new float[result.GetLength(0) * result.GetLength(1)];
            int index = 0;
            for (int i = 0; i < result.GetLength(0); i++)
            {
                for (int j = 0; j < result.GetLength(1); j++)
                {
                    signsArray[index] = result[i, j];
                    index++;
                }
            }

            // TF dispose to free memory
            inputTensor.Dispose();

            // The input tensor and every output tensor are disposed after copying, since the
            // returned array holds only copied values.
            foreach (var o in output) o.Dispose();

            return signsArray;
        }
    }
}
