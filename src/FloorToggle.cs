/*
 * Shows or hides one of the first three children of the scene object named "MainScene". Each child
 * is looked up on first use and cached. A btnState of 0 activates it, and any other value
 * deactivates it.
 */
using UnityEngine;

public class FloorToggle : MonoBehaviour
{
    private GameObject mainFloor;
    private GameObject gridFloor;
    private GameObject checkerFloor;

    public void ToggleMainFloor(int btnState) {
        // The lookup repeats only while the field is unset or its object was destroyed, since
        // Unity objects test false once destroyed.
        if (!mainFloor) {
            mainFloor = GameObject.Find("MainScene").transform.GetChild(0).gameObject;
        }

        // Returns true (1) if btnState is 0
        mainFloor.SetActive(btnState == 0);
    }

    public void ToggleGridFloor(int btnState) {
        if (!gridFloor) {
            gridFloor = GameObject.Find("MainScene").transform.GetChild(1).gameObject;
        }
        
        gridFloor.SetActive(btnState == 0);
    }

    public void ToggleCheckerFloor(int btnState) {
        if (!checkerFloor) {
            checkerFloor = GameObject.Find("MainScene").transform.GetChild(2).gameObject;
        }
        
        checkerFloor.SetActive(btnState == 0);
    }


}
