/// <summary>
/// Keys the studio reads through StudioInput.
/// </summary>
public enum StudioKey
{
    SPECIAL_KEY,
    MouseLeftClick
}
