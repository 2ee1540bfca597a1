/*
 * Pairs one blend-shape name with its current weight.
 */
using System;

namespace Studio.Scripts.Definitions.Face
{
    [Serializable]
    public class FaceAction
    {
        public string blendShape;
        public float value;
    }
}
