using UnityEngine;

/// <summary>
/// Sets the mouse cursor. Callers ask for an icon each frame they need it; a frame with no request
/// goes back to the default cursor.
/// </summary>
public class MouseManager : MonoBehaviour
{
    public static MouseManager I;

    public Texture2D orbitIcon;
    public Texture2D eyeIcon;
    public Texture2D grabIcon;
    public Texture2D pointerIcon;
    public Texture2D horizontalGrabIcon;
    public Texture2D verticalGrabIcon;
    public Texture2D diagonalTopBottomGrabIcon;
    public Vector2 hotspot = new Vector2(16, 16);

    Texture2D requested;
    Texture2D current;

    void Awake()
    {
        I = this;
    }

    public void SetOrbitIcon() => requested = orbitIcon;
    public void SetEyeIcon() => requested = eyeIcon;
    public void SetGrabIcon() => requested = grabIcon;
    public void SetPointer() => requested = pointerIcon;
    public void SetHorizontalGrab() => requested = horizontalGrabIcon;
    public void SetVerticalGrab() => requested = verticalGrabIcon;
    public void SetDiagonalTopBottomGrab() => requested = diagonalTopBottomGrabIcon;

    void LateUpdate()
    {
        if (requested != current)
        {
            current = requested;
            Cursor.SetCursor(current, current ? hotspot : Vector2.zero, CursorMode.Auto);
        }
        requested = null;
    }
}
