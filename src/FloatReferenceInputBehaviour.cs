/*
 * Input field binding for a FloatReference. Text is parsed with float.Parse using the current
 * culture, and the base class drops failures.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FloatReferenceInputBehaviour : VariableReferenceInputBehaviour<float, FloatVariable>
{
    public FloatReference floatReference;

    protected override VariableReference<float, FloatVariable> VariableReference => floatReference;

    protected override float FromString(string value)
    {
        return float.Parse(value);
    }
}
