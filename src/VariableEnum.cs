/*
 * Enum values kept in assets that can be read and written as plain ints. The typed subclass raises
 * OnChange each time its value is set through Value.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

public abstract class VariableEnum : ScriptableObject
{
    public abstract void SetValue(int value);
    public abstract int GetValue();
}

public abstract class VariableEnumGeneric<T> : VariableEnum
{
    [SerializeField] private T value;
    public T Value
    {
        get
        {
            return value;
        }
        // OnChange fires on every assignment, even when the value is unchanged. Inspector edits
        // write the field directly and raise nothing.
        set
        {
            this.value = value;

            if (OnChange != null)
            {
                OnChange.Invoke(value);
            }
        }
    }

    /// <summary>
    /// A concrete serializable subclass, so the inspector can show and wire the change event.
    /// </summary>
    [Serializable]
    public class VariableChangedEvent : UnityEvent<T>
    {
    }

    public VariableChangedEvent OnChange = new VariableChangedEvent();
}
