using UnityEngine;

public class RelativePositionOnScreen : MonoBehaviour {
    void Awake() {
        // Start the sign in view "off screen"
        transform.position = new Vector3(-100000, -1000000, 0);
    }
}
