/*
 * Exposes a Smartsuit source type as an int by casting to and from the enum; writes go through
 * Value, so OnChange fires.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SmartsuitSourceTypeEnumVariable.Asset",
    menuName = "Studio/Variables/Smartsuit source type")]
public class SmartsuitSourceTypeEnumVariable : VariableEnumGeneric<SmartsuitSourceType>
{
    public override int GetValue()
    {
        return (int) Value;
    }

    public override void SetValue(int value)
    {
        Value = (SmartsuitSourceType) value;
    }
}
