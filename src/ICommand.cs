/// <summary>
/// An undoable command run through CommandManager.
/// </summary>
public interface ICommand
{
    void Do();
    void Undo();
    void Redo();
}
