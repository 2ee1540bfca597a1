using UnityEngine;

using Jalvorix.Smartsuit.Studio;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// No behaviour of its own; both callbacks are empty.
/// </summary>
public class NotificationCommandError : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
