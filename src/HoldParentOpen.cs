/*
 * Each frame, finds an IForceOpen among this object's parents and calls ForceOpen on it.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class HoldParentOpen : MonoBehaviour {

    private void Update ( ) {
        var re = this.GetComponentInParentPerformance<IForceOpen>();
        if(re != null)
            re.ForceOpen();
    }

}
