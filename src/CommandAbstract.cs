/*
 * Base for undoable commands: the public Do, Undo and Redo call the abstract internal steps, and
 * Undo and Redo then fire their optional callbacks. Do fires none of them.
 */
using System;
using UnityEngine;

public abstract class CommandAbstract : ICommand
{
    System.Action OnUndoAction;

    System.Action OnRedoAction;
    System.Action OnUndoOrRedoAction;

    public void Do()
    {
        DoInternal();
        
    }

    public void Redo()
    {
        RedoInternal();
        // The specific callback fires before the shared undo-or-redo one.
        OnRedoAction?.Invoke();
        OnUndoOrRedoAction?.Invoke();
    }

    public void Undo()
    {
        UndoInternal();
        OnUndoAction?.Invoke();
        OnUndoOrRedoAction?.Invoke();
    }

    /// <summary>
    /// Each setter replaces any earlier callback instead of adding to it, and returns this so calls
    /// can be chained.
    /// </summary>
    public ICommand OnUndo(Action action)
    {
        OnUndoAction = action;
        return this;
    }

    public ICommand OnRedo(Action action)
    {
        OnRedoAction = action;
        return this;
    }

    public ICommand OnUndoOrRedo(Action action)
    {
        OnUndoOrRedoAction = action;
        return this;
    }

    protected abstract void DoInternal();
    protected abstract void RedoInternal();
    protected abstract void UndoInternal();
}
