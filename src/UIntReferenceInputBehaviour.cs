/*
 * Input field binding for a UIntReference. uint.Parse rejects negative or oversized text, which
 * the base class ignores.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIntReferenceInputBehaviour : VariableReferenceInputBehaviour<uint, UIntVariable>
{
    public UIntReference uintReference;

    protected override VariableReference<uint, UIntVariable> VariableReference => uintReference;

    protected override uint FromString(string value)
    {
        return uint.Parse(value);
    }
}
