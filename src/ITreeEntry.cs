/// <summary>
/// An entry shown by TreeEntryDisplay.
/// </summary>
public interface ITreeEntry
{
}
