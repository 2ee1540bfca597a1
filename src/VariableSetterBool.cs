/*
 * Bool setter asset: SetValue stores the configured bool, and IsTrue reports whether the variable
 * already equals it.
 */
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

[CreateAssetMenu(fileName = "BoolSetter.Asset", menuName = "Studio/Setters/Bool", order = 0)]
public class VariableSetterBool : VariableSetterGeneric<bool, BoolVariable>
{
    public override bool IsTrue()
    {
        return variable.Value == value;
    }
}
