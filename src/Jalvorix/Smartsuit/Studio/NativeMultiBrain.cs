/*
 * Implements IBrain by feeding the same input to one BrainSession per model setting and
 * concatenating their outputs in settings order. The string overload always throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio
{
	public class NativeMultiBrain : IBrain
	{
        BrainSession[] sessions;

        public NativeMultiBrain(params BrainBehavior.ModelSettings[] modelsSettings)
        {
            // With no settings there are no sessions, and Predict returns an empty array.
            sessions = new BrainSession[modelsSettings.Length];
            for (int i = 0; i < modelsSettings.Length; i++)
            {
                sessions[i] = new BrainSession(modelsSettings[i]);
            }
        }
        
        public string Predict(string values)
        {
            throw new NotSupportedException();
        }

        public float[] Predict(float[,,] values)
        {
            var list = new List<float>();
            for (int i=0;i< sessions.Length; i++)
            {
                // Example: models returning 4 and 2 floats give a 6-float array, with the first
                // model's values first.
                var predictionArray = sessions[i].Predict(values);
                list.AddRange(predictionArray);
            }
            return list.ToArray();
        }

        public void Shutdown()
        {
            // A session whose model failed to load skips closing through its own null check.
            foreach (var session in sessions)
                session.Shutdown();
        }
    }
}
