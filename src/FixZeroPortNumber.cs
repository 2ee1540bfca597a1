/*
 * Each late update, replaces a zero port value with the receiver's range start once a receiver
 * exists.
 */
using Jalvorix.Smartsuit.Networking;
using UnityEngine;

public class FixZeroPortNumber: MonoBehaviour {
    public UIntVariable variable;

    void LateUpdate() {
        if(variable.Value == 0 && SmartsuitReceiver.I != null)
            variable.Value = (uint)SmartsuitReceiver.I.portRangeStart;
    }
}
