using UnityEngine;

/// <summary>
/// Anchor presets a RectTransform can be snapped to, as in the inspector's anchor menu.
/// </summary>
public enum AnchorPresets
{
    MiddleCenter
}

public static class RectTransformExtensions
{
    /// <summary>
    /// Moves both anchors to the preset's point of the parent; the rect keeps its size.
    /// </summary>
    public static void SetAnchor(this RectTransform source, AnchorPresets preset)
    {
        switch (preset)
        {
            case AnchorPresets.MiddleCenter:
                source.anchorMin = new Vector2(0.5f, 0.5f);
                source.anchorMax = new Vector2(0.5f, 0.5f);
                break;
        }
    }
}
