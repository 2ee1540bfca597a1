/*
 * Base class for enum variable setters: SetValue writes the configured enum value into the
 * variable, and subclasses supply IsTrue.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Networking;

public abstract class VariableEnumSetterGeneric<T, H> : VariableSetter where H : VariableEnumGeneric<T>
{
    public H variable;
    public T value;

    public override void SetValue()
    {
        variable.Value = value;
    }
}
