/*
 * Flips the assigned behaviour on or off when toggleKey is pressed while Jalvorix.KeyState.KeyEdit
 * is false, and frees and shows the cursor on every flip.
 */
using UnityEngine;

public class ComponentToggle : MonoBehaviour
{

    public MonoBehaviour monobehaviour;
    public KeyCode toggleKey;

    // Update is called once per frame
    void Update()
    {
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKeyDown(toggleKey))
        {
            monobehaviour.enabled = !monobehaviour.enabled;

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
