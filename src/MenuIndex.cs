/// <summary>
/// Placement indexes handed to panels' ShowPanel.
/// </summary>
public static class MenuIndex
{
    public const int IndexEdit = 2;
}
