/*
 * Port setter asset: IsTrue checks that the variable lies within the receiver's port range, and
 * SetValue resets it to the start of that range.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Networking;

[CreateAssetMenu(fileName = "SetterValidPort.Asset", menuName = "Studio/Setters/Valid Port", order = 0)]
public class VariableSetterValidPort : VariableSetter
{
    public UIntVariable variable;

    public override bool IsTrue()
    {
        // Both ends are inclusive: with a range of 1000 to 1010, both 1000 and 1010 pass.
        return variable.Value >= SmartsuitReceiver.I.portRangeStart && variable.Value <= SmartsuitReceiver.I.portRangeEnd;
    }

    public override void SetValue()
    {
        variable.Value = (uint)SmartsuitReceiver.I.portRangeStart;
    }
}
