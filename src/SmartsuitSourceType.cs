/// <summary>
/// Where a suit's data comes from.
/// </summary>
public enum SmartsuitSourceType
{
    Live,
    Playback
}
