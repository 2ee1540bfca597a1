/*
 * At startup, restyles the active window. It clears the caption, scroll bars and system menu from
 * the window style, then keeps only the maximize bit of that style. It replaces the extended style
 * with the layered and transparent flags and sets the layered alpha to 51 of 255. Finally it moves
 * and resizes the window to the screen size at the origin and shows it maximized.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class WinApiTest :MonoBehaviour {

    [DllImport("user32.dll", EntryPoint = "SetWindowLongA")]
    private static extern Int32 SetWindowLong(Int32 hwnd, Int32 nIndex, Int64 dwNewLong);

    [DllImport("user32.dll")]
    private static extern bool ShowWindowAsync(Int32 hWnd, Int32 nCmdShow);

    [DllImport("user32.dll")]
    private static extern Int32 SetLayeredWindowAttributes(Int32 hwnd, Int32 crKey, byte bAlpha, int dwFlags);

    [DllImport("user32.dll")]
    private static extern Int32 GetActiveWindow();
    [DllImport("user32.dll")]
    private static extern Int64 GetWindowLong(Int32 hwnd, Int32 nIndex);
    [DllImport("user32.dll")]
    private static extern Int32 SetWindowPos(Int32 hwnd, Int32 hwndInsertAfter, Int32 x, Int32 y, Int32 cx, Int32 cy, Int32 uFlags);
    
    void Start()
    {
        Int32 win = GetActiveWindow();

        int sw = Screen.width;
        int sh = Screen.height;
        Int64 oldWindowProperties = 0;
        // -16 is the same style index as gwlStyle below.
        oldWindowProperties = GetWindowLong(win, -16);

        Int32 hexWS_CAPTION = 0x00C00000;
        Int32 hexWS_HSCROLL = 0x00100000;
        Int32 hexWS_VSCROLL = 0x00200000;
        Int32 hexWS_SYSMENU = 0x00080000;
        Int32 hexWS_MAXIMIZE = 0x01000000;

        const Int32 hexShowWindow = 3; //maximized

        const Int32 gwlStyle = -16;

        const Int32 lwaAlpha = 0x00000002; // Use bAlpha to determine the opacity of the layered window. 

        oldWindowProperties &= ~(hexWS_CAPTION | hexWS_HSCROLL | hexWS_VSCROLL | hexWS_SYSMENU);
        const Int32 WS_EX_LAYERED = 0x00080000;
        const Int32 WS_EX_TRANSPARENT = 0x20;

        // This AND keeps only the maximize bit, so every other style bit is dropped, including the
        // ones that remain after the previous step.
        oldWindowProperties &= hexWS_MAXIMIZE;

        SetWindowLong(win, gwlStyle, oldWindowProperties);
        // The extended style is overwritten with just these two flags instead of being merged with
        // the old value.
        SetWindowLong(win,-20, WS_EX_LAYERED | WS_EX_TRANSPARENT);

        // Integer arithmetic gives 255 * 20 / 100 = 51, about 20% opacity under the lwaAlpha flag.
        SetLayeredWindowAttributes(win, 0, 255 * 20 / 100, lwaAlpha);
        // Places the window at (0,0) with the size Unity reports as the screen size.
        SetWindowPos(win, 0, 0, 0, sw, sh, 0x0060);
        ShowWindowAsync(win, hexShowWindow);
    }
}
