/// <summary>
/// A sorted series: GetIndex finds the index nearest a value, GetValue reads one back.
/// </summary>
public interface ISearchable<T>
{
    int GetIndex(T value);
    T GetValue(int index);
}
