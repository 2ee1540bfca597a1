using UnityEngine;

/// <summary>
/// A canvas and whether it was enabled before DisableAllCanvaces hid it.
/// </summary>
public class CanvasState
{
    public Canvas canvas;
    public bool wasEnabled;
}
