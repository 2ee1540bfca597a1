/// <summary>
/// Kind of animation, with exactly two values: Humanoid and Generic.
/// </summary>
internal enum AnimationType
    {
        Humanoid,
        Generic
    }
