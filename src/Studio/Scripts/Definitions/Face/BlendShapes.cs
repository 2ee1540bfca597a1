namespace Studio.Scripts.Definitions.Face
{
    /// <summary>
    /// The 52 blend shapes a phone sends, in the order of FaceExtensions.GetValues: (BlendShapes)i
    /// names value i. The names go out as strings and match the FaceInput fields.
    /// </summary>
    public enum BlendShapes
    {
        eyeBlinkLeft, eyeLookDownLeft, eyeLookInLeft, eyeLookOutLeft, eyeLookUpLeft, eyeSquintLeft, eyeWideLeft,
        eyeBlinkRight, eyeLookDownRight, eyeLookInRight, eyeLookOutRight, eyeLookUpRight, eyeSquintRight, eyeWideRight,
        jawForward, jawLeft, jawRight, jawOpen,
        mouthClose, mouthFunnel, mouthPucker, mouthLeft, mouthRight,
        mouthSmileLeft, mouthSmileRight, mouthFrownLeft, mouthFrownRight, mouthDimpleLeft, mouthDimpleRight, mouthStretchLeft, mouthStretchRight,
        mouthRollLower, mouthRollUpper, mouthShrugLower, mouthShrugUpper, mouthPressLeft, mouthPressRight,
        mouthLowerDownLeft, mouthLowerDownRight, mouthUpperUpLeft, mouthUpperUpRight,
        browDownLeft, browDownRight, browInnerUp, browOuterUpLeft, browOuterUpRight,
        cheekPuff, cheekSquintLeft, cheekSquintRight,
        noseSneerLeft, noseSneerRight,
        tongueOut
    }
}
