/*
 * Input field binding for a StringReference. The edited text is stored unchanged, so conversion
 * never fails.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StringReferenceInputBehaviour : VariableReferenceInputBehaviour<string, StringVariable>
{
    public StringReference stringReference;

    protected override VariableReference<string, StringVariable> VariableReference => stringReference;

    protected override string FromString(string value)
    {
        return value;
    }
}
