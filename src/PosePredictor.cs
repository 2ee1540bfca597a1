/*
 * Runs a Python script against a stored model on a background thread, passing the input numbers as
 * command-line arguments. The script's standard output goes to onDone through Dimon.AddDimonTask.
 * SetModelFile overwrites the model file that Predict reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MiniJSON;
using UnityEngine;

public class PosePredictor
{
    
    private static Thread t;
    
    public static void SetModelFile(string filepath)
    {
        var destinationPath = Jalvorix.CrossPlatform.PathStreaming("Studio", "Research", "finalized_model.sav");
        File.Copy(filepath, destinationPath, true);
    }
    
    public static void Predict(List<double> input, Action<string> onDone)
    {
        // While an earlier prediction thread is still running, the call returns without calling
        // onDone.
        if (t != null && t.IsAlive)
        { 
            return; 
        }
        
        var scriptPath = Jalvorix.CrossPlatform.PathStreaming("Studio", "Research", "test.py");
        var modelPath = Jalvorix.CrossPlatform.PathStreaming("Studio", "Research", "finalized_model.sav");

        if (!File.Exists(scriptPath))
        {
            onDone("test.py not found");
            return;
        }

        if (!File.Exists(modelPath))
        {
            onDone("finalized_model.sav not found");
            return;
        }
        
        t = new Thread(() =>
        {
            try
            {
                System.Diagnostics.Process start = new System.Diagnostics.Process();
                start.StartInfo.UseShellExecute = false;

                start.StartInfo.RedirectStandardOutput = true;
                start.StartInfo.CreateNoWindow = true;

                System.Text.StringBuilder str = new System.Text.StringBuilder();

                // Example: the input [1.5, 2] produces "script" "model" 1.5 2. The invariant
                // culture keeps the decimal point as '.'.
                str.Append('"').Append(scriptPath).Append("\" ")
                    .Append('"').Append(modelPath).Append("\" ");
                foreach (var i in input)
                {
                    str.Append(i.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(" ");
                }
                // Removes the trailing space. With empty input, it removes the space after the
                // model path instead.
                --str.Length;

                start.StartInfo.FileName = "python";
                start.StartInfo.Arguments = str.ToString();
                start.Start();

                // All of the output is read before WaitForExit is called.
                var result = start.StandardOutput.ReadToEnd();
                start.WaitForExit();
                Dimon.AddDimonTask(() =>
                {
                    onDone(result);
                });

            }
            catch (Exception e)
            {
                // Failures are only logged, and onDone is not called.
                Debug.LogError("PosePredictor:" + e.Message + "\n" + e.StackTrace);
            }
        });
        
        t.IsBackground = true;
        t.Start();
    }
}
