/*
 * Generic setter base: SetValue copies the configured value into the typed variable, and
 * subclasses supply IsTrue.
 */
using UnityEngine;

public abstract class VariableSetterGeneric<T, H> : VariableSetter where H : Variable<T>
{
    public H variable;
    public T value;

    public override void SetValue()
    {
        variable.Value = value;
    }
}
