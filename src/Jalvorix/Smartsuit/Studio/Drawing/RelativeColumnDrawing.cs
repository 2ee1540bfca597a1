using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Drawing
{
    /// <summary>
    /// Paints one column per pixel across its rect from a brush: the column at x shows the brush
    /// at the relative position between ZoomStart and ZoomEnd, as a dot at its height, or filled
    /// down to the brush's zero height. It paints again when the brush, index, zoom or the
    /// brush's refresh id change.
    /// </summary>
    public class RelativeColumnDrawing : RawImage
    {
        public IRelativeBrush Brush { get; set; }
        public uint Index { get; set; }
        public float ZoomStart { get; set; } = 0;
        public float ZoomEnd { get; set; } = 1;

        /// <summary>
        /// Turns a column height (0..1) into the value a tooltip shows.
        /// </summary>
        public Func<float, float> tooltipFunction;
        public float inputTooltipScale = 1;

        private Texture2D _canvas;
        private IRelativeBrush _paintedBrush;
        private uint _paintedIndex;
        private uint _paintedRefresh;
        private float _paintedStart = -1;
        private float _paintedEnd = -1;

        private void LateUpdate()
        {
            if (Brush == null)
            {
                return;
            }
            if (_canvas != null && Brush == _paintedBrush && Index == _paintedIndex && Brush.RefreshID() == _paintedRefresh
                && ZoomStart == _paintedStart && ZoomEnd == _paintedEnd)
            {
                return;
            }
            Paint();
        }

        private void Paint()
        {
            var size = rectTransform != null ? rectTransform.rect.size : Vector2.zero;
            int w = size.x >= 1 ? (int)size.x : 256;
            int h = size.y >= 1 ? (int)size.y : 64;
            if (_canvas == null || _canvas.width != w || _canvas.height != h)
            {
                _canvas = new Texture2D(w, h, TextureFormat.RGBA32, false);
                _canvas.filterMode = FilterMode.Point;
            }
            var pixels = new Color32[w * h];
            bool fill = Brush.UseFilling();
            int zero = Mathf.Clamp((int)(Brush.ZeroHeight() * (h - 1)), 0, h - 1);
            for (int x = 0; x < w; x++)
            {
                float relative = Mathf.Lerp(ZoomStart, ZoomEnd, w > 1 ? x / (float)(w - 1) : 0);
                int y = Mathf.Clamp(Mathf.RoundToInt(Brush.GetColumnHeight(Index, relative) * (h - 1)), 0, h - 1);
                Color32 c = Brush.GetColumnColor(Index, relative);
                int from = fill ? Mathf.Min(zero, y) : y;
                int to = fill ? Mathf.Max(zero, y) : y;
                for (int row = from; row <= to; row++)
                {
                    pixels[row * w + x] = c;
                }
            }
            _canvas.SetPixels32(pixels);
            _canvas.Apply();
            texture = _canvas;
            _paintedBrush = Brush;
            _paintedIndex = Index;
            _paintedRefresh = Brush.RefreshID();
            _paintedStart = ZoomStart;
            _paintedEnd = ZoomEnd;
        }
    }
}
