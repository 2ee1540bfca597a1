/*
 * Exposes an RSI band as an int by casting to and from the enum; writes go through Value, so
 * OnChange fires.
 */
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

[CreateAssetMenu(fileName = "RsiBandEnumVariable.Asset", menuName = "Studio/Variables/RSI Band Enum")]
public class RsiBandEnumVariable : VariableEnumGeneric<HubConfiguration.RsiBand>
{
    public override int GetValue()
    {
        return (int) Value;
    }

    public override void SetValue(int value)
    {
        Value = (HubConfiguration.RsiBand) value;
    }
}
