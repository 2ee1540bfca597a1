/// <summary>
/// Four weight modes, None, In, Out and Both, numbered zero to three.
/// </summary>
internal enum AnimationWeightMode
    {
        None,
        In,
        Out,
        Both
    }
