/*
 * Holds one face's expression as an id and 52 float weights, one field per blend-shape name. The
 * weights are grouped by region: eyes left then right, jaw, mouth, brows, cheeks, nose and tongue.
 * Nothing here limits a weight's range.
 */
using System;

namespace Studio.Scripts.Live.Serializers
{
    /// <summary>
    /// Blend-shape weights of one face under the same names as FaceInput; the names are the JSON
    /// keys.
    /// </summary>
    [Serializable]
    public class FaceFrame
    {
        /// <summary>
        /// The only field that is not a weight; it names the face the weights belong to.
        /// </summary>
        public string faceId;

        /// <summary>
        /// Each eye shape comes as a Left field and a Right field, while shapes such as jawOpen,
        /// browInnerUp, cheekPuff and tongueOut are single fields.
        /// </summary>
        public float eyeBlinkLeft, eyeLookDownLeft, eyeLookInLeft, eyeLookOutLeft, eyeLookUpLeft, eyeSquintLeft, eyeWideLeft;
        public float eyeBlinkRight, eyeLookDownRight, eyeLookInRight, eyeLookOutRight, eyeLookUpRight, eyeSquintRight, eyeWideRight;
        public float jawForward, jawLeft, jawRight, jawOpen;
        public float mouthClose, mouthFunnel, mouthPucker, mouthLeft, mouthRight;
        public float mouthSmileLeft, mouthSmileRight, mouthFrownLeft, mouthFrownRight, mouthDimpleLeft, mouthDimpleRight, mouthStretchLeft, mouthStretchRight;
        public float mouthRollLower, mouthRollUpper, mouthShrugLower, mouthShrugUpper, mouthPressLeft, mouthPressRight;
        public float mouthLowerDownLeft, mouthLowerDownRight, mouthUpperUpLeft, mouthUpperUpRight;
        public float browDownLeft, browDownRight, browInnerUp, browOuterUpLeft, browOuterUpRight;
        public float cheekPuff, cheekSquintLeft, cheekSquintRight;
        public float noseSneerLeft, noseSneerRight;
        public float tongueOut;
    }
}
