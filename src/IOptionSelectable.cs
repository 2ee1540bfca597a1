/// <summary>
/// One option of an IOptionHandler's list.
/// </summary>
public interface IOptionSelectable
{
    void OptionSelected(int index);
    void RemoveOption();
}
