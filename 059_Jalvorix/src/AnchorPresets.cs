using UnityEngine;

/// <summary>
/// Anchor points a RectTransform can be pinned to with SetAnchor.
/// </summary>
public enum AnchorPresets
{
    MiddleCenter
}

public static class AnchorPresetsExtensions
{
    /// <summary>
    /// Sets both anchors to the preset's point; offsets and size stay as they are.
    /// </summary>
    public static void SetAnchor(this RectTransform rt, AnchorPresets preset)
    {
        Vector2 point = new Vector2(0.5f, 0.5f);
        rt.anchorMin = point;
        rt.anchorMax = point;
    }
}
