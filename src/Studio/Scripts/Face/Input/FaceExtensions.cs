/*
 * Flattens a FaceInput into a fixed-order array of 52 blend-shape weights and produces a matching
 * list of 52 names from the BlendShapes enum. The two lists are meant to be read side by side by
 * index.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Face;

namespace Studio.Scripts.Face.Input
{
    public static class FaceExtensions
    {
        /// <summary>
        /// Builds a new array on every call. It holds 52 values in a fixed order: left eye, right
        /// eye, jaw, mouth, brows, cheeks, nose, then tongueOut last.
        /// </summary>
        public static float[] GetValues(this FaceInput faceInput)
        {
            float[] values =
            {
                faceInput.eyeBlinkLeft, faceInput.eyeLookDownLeft, faceInput.eyeLookInLeft, faceInput.eyeLookOutLeft, faceInput.eyeLookUpLeft, faceInput.eyeSquintLeft, faceInput.eyeWideLeft,
                faceInput.eyeBlinkRight, faceInput.eyeLookDownRight, faceInput.eyeLookInRight, faceInput.eyeLookOutRight, faceInput.eyeLookUpRight, faceInput.eyeSquintRight, faceInput.eyeWideRight,
                faceInput.jawForward, faceInput.jawLeft, faceInput.jawRight, faceInput.jawOpen, faceInput.mouthClose, faceInput.mouthFunnel, faceInput.mouthPucker, faceInput.mouthLeft, faceInput.mouthRight,
                faceInput.mouthSmileLeft, faceInput.mouthSmileRight, faceInput.mouthFrownLeft, faceInput.mouthFrownRight, faceInput.mouthDimpleLeft, faceInput.mouthDimpleRight, faceInput.mouthStretchLeft,
                faceInput.mouthStretchRight, faceInput.mouthRollLower, faceInput.mouthRollUpper, faceInput.mouthShrugLower, faceInput.mouthShrugUpper, faceInput.mouthPressLeft, faceInput.mouthPressRight,
                faceInput.mouthLowerDownLeft, faceInput.mouthLowerDownRight, faceInput.mouthUpperUpLeft, faceInput.mouthUpperUpRight, faceInput.browDownLeft, faceInput.browDownRight,
                faceInput.browInnerUp, faceInput.browOuterUpLeft, faceInput.browOuterUpRight, faceInput.cheekPuff, faceInput.cheekSquintLeft, faceInput.cheekSquintRight, faceInput.noseSneerLeft,
                faceInput.noseSneerRight, faceInput.tongueOut
            };

            return values;
        }

        /// <summary>
        /// The faceInput argument is never read, so every call returns the same 52 names, whatever
        /// the face.
        /// </summary>
        public static IReadOnlyList<string> GetBlendShapes(this FaceInput faceInput)
        {
            List<string> blendShapes = new();

            // Index i lines up with GetValues()[i] only if BlendShapes lists its members in the
            // same order as that array.
            for (int i = 0; i < 52; i++)
            {
                // If BlendShapes has no member with value i, the cast still works and the string
                // is just the number, for example "51".
                string bs = $"{(BlendShapes) i}";
                blendShapes.Add(bs);
            }

            return blendShapes;
        }
    }
}
