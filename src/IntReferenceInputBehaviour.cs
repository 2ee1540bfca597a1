/*
 * Input field binding for an IntReference. Text is parsed with int.Parse, and the base class drops
 * anything that fails.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IntReferenceInputBehaviour : VariableReferenceInputBehaviour<int, IntVariable>
{
    public IntReference intReference;

    protected override VariableReference<int, IntVariable> VariableReference => intReference;

    protected override int FromString(string value)
    {
        return int.Parse(value);
    }
}
