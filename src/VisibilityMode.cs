/// <summary>
/// Visibility state values of actors and props: 0 hidden, 1 ghost, 2 shown and forwarded.
/// </summary>
public static class VisibilityMode
{
    public const int AlwaysShow = 2;
}

public static class VisibilityStates
{
    public const int Invisible = 0;
    public const int Forwarded = 2;
}

public enum DataVisibility
{
    Forward = 2
}

/// <summary>
/// Which actors the live and playback views show.
/// </summary>
public enum GlobalVisibilityStates
{
    PlaybackOnly,
    All
}
