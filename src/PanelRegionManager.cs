using System;
using UnityEngine;

/// <summary>
/// Placement of the legacy StudioPanels next to a frame.
/// </summary>
public static class PanelRegionManager
{
    /// <summary>
    /// Places a panel so that its panelAnchor point lies on the frame's frameAnchor point.
    /// </summary>
    [Serializable]
    public class PanelHook
    {
        public RectTransform frame;
        public TextAnchor frameAnchor = TextAnchor.MiddleCenter;
        public TextAnchor panelAnchor = TextAnchor.MiddleCenter;

        public void Align(RectTransform panel)
        {
            if (frame == null || panel == null)
                return;

            var target = frame.TransformPoint(PointOf(frame.rect, frameAnchor));
            var current = panel.TransformPoint(PointOf(panel.rect, panelAnchor));
            panel.position += target - current;
        }

        static Vector3 PointOf(Rect rect, TextAnchor anchor)
        {
            var column = (int)anchor % 3;
            var row = (int)anchor / 3;
            return new Vector3(rect.xMin + rect.width * column * 0.5f, rect.yMax - rect.height * row * 0.5f, 0);
        }
    }
}
