/// <summary>
/// A layout that children ask to rebuild after their size changed.
/// </summary>
public interface IAmLayout
{
    void Rebuild();
}
