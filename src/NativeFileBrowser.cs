using System;
using System.ComponentModel;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// The system's open-file and pick-folder dialogs, shown by the desktop's dialog program zenity.
/// The call waits while the dialog is open, then answers on the calling thread: (true, the path
/// picked), or, on a cancel, an error or no zenity on this machine, as cancelled.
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
        var file = Zenity("--file-selection");
        onDone(file != null, file);
    }

    public void SelectFolder(Action<bool, string> onDone, string startFolder)
    {
        // A trailing slash makes zenity open inside the start folder.
        var folder = Zenity("--file-selection", "--directory", "--filename=" + startFolder + "/");
        onDone(folder != null, folder ?? startFolder);
    }

    /// <summary>
    /// The path zenity prints when it exits with 0, or null.
    /// </summary>
    static string Zenity(params string[] arguments)
    {
        var info = new ProcessStartInfo("zenity") { UseShellExecute = false, RedirectStandardOutput = true };
        foreach (var argument in arguments)
            info.ArgumentList.Add(argument);
        try
        {
            using (var zenity = Process.Start(info))
            {
                var path = zenity.StandardOutput.ReadToEnd().TrimEnd('\n');
                zenity.WaitForExit();
                return zenity.ExitCode == 0 && path.Length > 0 ? path : null;
            }
        }
        catch (Win32Exception)
        {
            return null;
        }
    }
}
