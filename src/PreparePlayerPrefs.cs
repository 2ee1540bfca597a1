/*
 * On application quit, writes 0 to the PlayerPrefs key for the screen manager's fullscreen mode.
 */
using UnityEngine;

public class PreparePlayerPrefs : MonoBehaviour
{
    protected void OnApplicationQuit()
    {
        PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
    }
}
