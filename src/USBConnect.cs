/*
 * Each frame, when auto-connect is on, no port name is set, and no USB processing or connection is
 * active, copies the first listed port into comname.
 */
using Jalvorix.Smartsuit.Studio;



using UnityEngine;

public class USBConnect: MonoBehaviour {
    public BoolReference usbProccessing;
    public StringReference comname;
    public BoolReference usbConnected;
    public Jalvorix.Smartsuit.Studio.StudioStringData coms;
    [SerializeField]
    BoolReference _autoConnect = new BoolReference { constantValue = true };


    private void Update() {
        if(!_autoConnect)
            return;
        if(!string.IsNullOrEmpty(comname.Value)
            || usbProccessing.Value
            || usbConnected.Value)
            return;
        // Nothing to pick while the list is empty.
        if(coms.Count <= 0) {
            return;
        }

        comname.Value = coms.Data[0].AsValue();
        Debug.Log("Try get : "+comname.Value);
    }
}
