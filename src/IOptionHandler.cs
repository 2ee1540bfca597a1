/// <summary>
/// Owner of a list of options; an option calls Select with its index when clicked.
/// </summary>
public interface IOptionHandler
{
    void Select(int index);
}
