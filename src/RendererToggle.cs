/*
 * Shows or hides the assigned renderer each time toggleKey is pressed, unless
 * Jalvorix.KeyState.KeyEdit is true.
 */
using UnityEngine;

public class RendererToggle : MonoBehaviour
{
    public Renderer toggler;

    public KeyCode toggleKey;

    // Update is called once per frame
    void Update()
    {
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKeyDown(toggleKey))
        {
            toggler.enabled = !toggler.enabled;
        }
    }
}
