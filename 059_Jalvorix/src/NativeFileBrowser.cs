using System;
using UnityEngine;

/// <summary>
/// The system's open-file and pick-folder dialogs. This host has no native dialog, so every
/// request answers as cancelled.
/// </summary>
public class NativeFileBrowser : MonoBehaviour
{
    public static NativeFileBrowser I;

    void Awake()
    {
        I = this;
    }

    public void OpenFile(Action<bool, string> onDone)
    {
        onDone(false, null);
    }

    public void SelectFolder(Action<bool, string> onDone, string startFolder)
    {
        onDone(false, startFolder);
    }
}
