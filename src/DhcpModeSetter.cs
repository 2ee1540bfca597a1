/*
 * Setter asset for a DHCP mode enum variable; IsTrue reports whether the variable currently holds
 * the configured mode.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Usb;
using Studio.Scripts.Runtime.Common.Variables.Variables;

[CreateAssetMenu(fileName = "DhcpModeSetter.Asset", menuName = "Studio/Setters/Dhcp mode setter", order = 0)]
public class DhcpModeSetter : VariableEnumSetterGeneric<HubConfiguration.DhcpMode, DhcpEnumVariable>
{
    public override bool IsTrue()
    {
        return variable.Value == value;
    }
}
