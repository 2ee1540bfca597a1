/// <summary>
/// A value that can be switched off for lists.
/// </summary>
public interface IUsable
{
    bool UseMe { get; }
}
