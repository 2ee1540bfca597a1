/// <summary>
/// A canvas owner that may be shown as a popup over the others.
/// </summary>
public interface ICanBePopup
{
    bool IsPopup { get; }
}
