/*
 * Static helpers for one face JSON message: each getter parses it anew with JsonUtility into
 * FaceInput and returns its provider, the whole object or its value array, and GetBlendShapes
 * formats BlendShapes enum values 0 to 51 into 52 names.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Face;
using UnityEngine;

namespace Studio.Scripts.Face.Input
{
    public class ArKitInput
    {
        public static IReadOnlyList<string> GetBlendShapes()
        {
            var names = new List<string>();
            
            for (int i = 0; i < 52; i++)
            {
                var name = $"{(BlendShapes)i}";
                names.Add(name);
            }

            return names;
        }
        
        public static string GetProvider(string json)
        {
            return JsonUtility.FromJson<FaceInput>(json).provider;
        }

        public static FaceInput GetRawInput(string json)
        {
            return JsonUtility.FromJson<FaceInput>(json);
        }

        public static float[] GetValues(string json)
        {
            return JsonUtility.FromJson<FaceInput>(json).GetValues();
        }
    }
}
