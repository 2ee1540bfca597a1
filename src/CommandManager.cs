/*
 * Keeps the global undo and redo stacks in one lazily created instance reached through static
 * methods. Execute records a command and runs it, Undo moves the newest command to the redo stack,
 * and Redo moves it back. Any new Execute wipes the redo history.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommandManager
{
    private static CommandManager _i;
    private static CommandManager I
    {
        get
        {
            if (_i == null)
            {
                _i = new CommandManager();
            }
            return _i;
        }
    }

    Stack<ICommand> forUndo = new Stack<ICommand>();
    Stack<ICommand> forRedo = new Stack<ICommand>();

    private CommandManager() { }

    public static int undoSize { get { return I.forUndo.Count; } }
    public static int redoSize { get { return I.forRedo.Count; } }

    public static void Execute(ICommand command)
    {
        // The command is pushed before Do runs, so it sits on the undo stack even if Do throws.
        I.forUndo.Push(command);

        command.Do();
        // For example, if an Undo has left one command on the redo stack, executing a new command
        // discards it.
        I.forRedo.Clear();
    }

    public static void Undo()
    {
        // Undo and Redo do nothing when their source stack is empty.
        if (I.forUndo.Count > 0)
        {
            ICommand command = I.forUndo.Pop();
            command.Undo();
            I.forRedo.Push(command);
        }
    }

    public static void Redo()
    {
        if (I.forRedo.Count > 0)
        {
            ICommand command = I.forRedo.Pop();
            command.Redo();
            I.forUndo.Push(command);
        }
    }

    public static void Clear()
    {
        I.forRedo.Clear();
        I.forUndo.Clear();
    }
}
