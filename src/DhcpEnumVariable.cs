/*
 * Exposes a DHCP mode as an int by casting to and from the enum; writes go through Value, so
 * OnChange fires.
 */
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

[CreateAssetMenu(fileName = "DhcpEnumVariable.Asset", menuName = "Studio/Variables/DHCP Enum")]
public class DhcpEnumVariable : VariableEnumGeneric<HubConfiguration.DhcpMode>
{
    public override int GetValue()
    {
        return (int) Value;
    }

    public override void SetValue(int value)
    {
        Value = (HubConfiguration.DhcpMode) value;
    }
}
