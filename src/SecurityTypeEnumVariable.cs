/*
 * Exposes a security type as an int by casting to and from the enum; writes go through Value, so
 * OnChange fires.
 */
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

[CreateAssetMenu(fileName = "SecurityTypeEnumVariable.Asset", menuName = "Studio/Variables/Security Type Enum")]
public class SecurityTypeEnumVariable : VariableEnumGeneric<HubConfiguration.SecurityType>
{
    public override int GetValue()
    {
        return (int) Value;
    }

    public override void SetValue(int value)
    {
        Value = (HubConfiguration.SecurityType) value;
    }
}
