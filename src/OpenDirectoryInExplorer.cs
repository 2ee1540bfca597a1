using UnityEngine;

/// <summary>
/// Button target that opens the folder it was last given in the system's file browser.
/// </summary>
public class OpenDirectoryInExplorer : MonoBehaviour
{
    public string CurrentDirectory { get; set; }

    public void Open()
    {
        if (!string.IsNullOrEmpty(CurrentDirectory))
            Jalvorix.CrossPlatform.OpenInExplorer(CurrentDirectory);
    }
}
