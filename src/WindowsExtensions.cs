/*
 * Wraps window functions from user32 and a native plugin library for the window that is active on
 * this thread. These cover a minimum window size, maximizing on first launch, Alt+Enter fullscreen
 * toggling, changing the title, a folder picker and sending files to the recycle bin. Every call
 * looks up the handle again through GetActiveWindow. Start does nothing in the editor.
 */
using System;
using System.Text;
using UnityEngine;
using System.Runtime.InteropServices;

using System.Security.Permissions;
using UnityEngine.UI;
using NorreNix;

public class WindowsExtensions : MonoBehaviour
{
    [DllImport("WindowsStudio3")]
    private static extern IntPtr SetMinimumSize(IntPtr handle, int minWidth, int minHeight);

    [DllImport("WindowsStudio3")]
    private static extern void Maximize(IntPtr handle);

    [DllImport("WindowsStudio3")]
    private static extern bool ToggleFullscreen(IntPtr handle);

    /// <summary>
    /// The native return value is marshalled as an ANSI string.
    /// </summary>
    [DllImport("WindowsStudio3", CharSet = CharSet.Ansi)]
    [return: MarshalAs(UnmanagedType.LPStr)]
    static extern string BrowseFolder(IntPtr handle, StringBuilder builder);

    [DllImport("WindowsStudio3", CharSet = CharSet.Ansi)]
    private static extern bool RecycleFile(StringBuilder path);

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    [DllImport("WindowsStudio3")]
    private static extern void KeepAlive(IntPtr handle);
    
    [DllImport("WindowsStudio3")]
    private static extern IntPtr Talk();
    
    [DllImport("user32.dll")]
    public static extern bool SetWindowText(IntPtr hwnd, String lpString);
    
    [DllImport("user32.dll")]
    public static extern IntPtr FindWindow(string className, string windowName);

    /// <summary>
    /// GetActiveWindow only returns a window attached to the calling thread's message queue, so
    /// this should be called from the main thread.
    /// </summary>
    public static IntPtr GetWindowHandle()
    {
        return GetActiveWindow();
    }

    public int minWidth = 800;
    public int minHeight = 600;

    protected void Start()
    {
        if (Application.isEditor)
        {
            return;
        }   
        Debug.LogError("WindowsExtensions says:SetMinimumSize();");
        // Talk returns a pointer to an ANSI string, which is logged.
        Debug.LogError(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(Talk()));
        var handle = GetWindowHandle();
        SetMinimumSize(handle, minWidth, minHeight);
        // The window is maximized only once per machine. The stored flag is set to 1 before
        // maximizing, so later launches keep the window's own size.
        if (PlayerPrefs.GetInt("maximized", 0) != 1)
        {
            PlayerPrefs.SetInt("maximized", 1);
            Maximize(handle);
        }
    }

    public void ChangeWindowTitle(string newTitle)
    {
        SetWindowText(GetWindowHandle(), newTitle);
    }

    protected void Update()
    {
        var alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        // Either Alt key held together with Return pressed this frame toggles fullscreen.
        if (alt && Input.GetKeyDown(KeyCode.Return)) // alt- enter
        {
            GoFullscreen();
        }
    }

    public void GoFullscreen()
    {
        ToggleFullscreen(GetWindowHandle());
    }

    public void KeepWindowAlive()
    {
        KeepAlive(GetWindowHandle());
    }

    public static string SelectFolder(string initialFolder)
    {
        // The initial folder is passed in a StringBuilder, and the chosen path comes back as the
        // marshalled string.
        return BrowseFolder(GetWindowHandle(), new StringBuilder(initialFolder));
    }
    
    public static bool SendPathToRecycleBin(string path)
    {
        // Returns the native call's success flag.
        return RecycleFile(new StringBuilder(path));
    }
}
