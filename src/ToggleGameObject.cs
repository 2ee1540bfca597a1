/*
 * Flips the assigned GameObject's own active flag each time toggleKey is pressed while
 * Jalvorix.KeyState.KeyEdit is false.
 */
using UnityEngine;

public class ToggleGameObject : MonoBehaviour
{
    public GameObject m_gameObject;

    public KeyCode toggleKey;

    // Update is called once per frame
    void Update()
    {
        if (Jalvorix.KeyState.KeyEdit == false && Input.GetKeyDown(toggleKey))
        {
            m_gameObject.SetActive(!m_gameObject.activeSelf);
        }
    }
}
