/*
 * A singleton color panel. Start tints each preset swatch and hides the panel. ShowPanel reopens
 * it collapsed at an anchor with new callbacks. While it is expanded, holding the left mouse
 * button over the image samples a texture pixel every frame and reports it through OnColorChange.
 * SelectColor reports a preset to both callbacks and hides the panel, and HidePanel drops both
 * callbacks, so each ShowPanel call must supply them again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

namespace NorreNix
{
    public class ColorPicker : StudioPanel
    {
        /// <summary>
        /// Set in Awake, so it is valid only after this component has awoken, and a later instance
        /// replaces it.
        /// </summary>
        public static ColorPicker I;

        public ColorOption[] colorOptions;

        public bool DebugAvaliable;

        public Image rawImg;

        public RectTransform picker;
        private Image pickerImg;

        private RectTransform imgRect;

        /// <summary>
        /// Update does nothing while this is false; ShowPanel sets it true.
        /// </summary>
        bool opened = true;

        public delegate void ColorPickerEvent(Color color);
        public ColorPickerEvent OnColorChange;
        public ColorPickerEvent OnColorSelect;

        private void Awake()
        {
            I = this;
        }
        // Start is called before the first frame update
        void Start()
        {
            base.Start();
            for (var i = 0; i < colorOptions.Length; i++)
            {
                colorOptions[i].img.color = colorOptions[i].color;
            }
            imgRect = rawImg.GetComponentPerformance<RectTransform>();
            pickerImg = picker.GetComponentPerformance<Image>();
            HidePanel();
        }

        /// <summary>
        /// True only between ExpandPanel and MinifyPanel, and texture sampling in Update runs only
        /// while it is true.
        /// </summary>
        bool sizemax = false;

        // Update is called once per frame
        void Update()
        {
            if (!opened) return;
            if (DebugAvaliable)
            {
                if (Input.GetKeyDown(KeyCode.P))
                {
                    if (sizemax)
                        MinifyPanel();
                    else
                        ExpandPanel();
                }
            }
            if (Input.GetMouseButton(0) && sizemax)
            {
                // Presses outside the image are ignored, so dragging off it leaves the last
                // sampled color and marker position in place.
                if (!RectTransformUtility.RectangleContainsScreenPoint(imgRect, Input.mousePosition))
                    return;
                Vector2 localPos;
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(imgRect, Input.mousePosition, null, out localPos))
                    return;
                Debug.Log(localPos);
                Texture2D tex = rawImg.sprite.texture;
                int x = Mathf.Clamp(0, (int)((localPos.x - imgRect.rect.x) * tex.width / imgRect.rect.width), tex.width);
                int y = Mathf.Clamp(0, (int)((localPos.y - imgRect.rect.y) * tex.height / imgRect.rect.height), tex.height);
                Debug.Log(x + ", " + y);
                Color col = tex.GetPixel(x, y);
                picker.transform.position = Input.mousePosition;
                // Tints the marker with the inverse of the sampled color so it stays visible
                // against it; sampling white gives a black marker.
                pickerImg.color = new Color(1.0f - col.r, 1.0f - col.g, 1.0f - col.b);
                OnColorChange(col);
            }
        }

        public void SelectColor(int index)
        {
            OnColorChange(colorOptions[index].color);
            OnColorSelect?.Invoke(colorOptions[index].color);
            HidePanel();
        }

        public void ShowPanel(RectTransform place, ColorPickerEvent OnChange, ColorPickerEvent OnDone = null)
        {
            base.ShowPanel();
            MinifyPanel();
            opened = true;
            // Assignment replaces any callbacks from an earlier caller rather than adding to them.
            OnColorChange = OnChange;
            OnColorSelect = OnDone;
            transform.position = place.transform.position;
        }

        /// <summary>
        /// ExpandPanel and MinifyPanel keep the width and change only the height, 310 versus 32,
        /// along with the sizemax flag.
        /// </summary>
        public void ExpandPanel()
        {
            RectTransform target = this.GetComponentPerformance<RectTransform>();
            target.sizeDelta = new Vector2(target.sizeDelta.x, 310);
            sizemax = true;
        }
        public void MinifyPanel()
        {
            RectTransform target = this.GetComponentPerformance<RectTransform>();
            target.sizeDelta = new Vector2(target.sizeDelta.x, 32);
            sizemax = false;
        }

        public override void HidePanel()
        {
            base.HidePanel();
            MinifyPanel();
            OnColorChange = null;
            OnColorSelect = null;
            gameObject.SetActive(false);
        }


        /// <summary>
        /// Alpha is dropped: Color(1, 0, 0) becomes Color32 bytes 255, 0, 0, BitConverter gives
        /// "FF-00-00", and removing the dashes yields "#FF0000".
        /// </summary>
        public static string HexOfColor(Color color)
        {
            Color32 c32 = (Color32)color;
            return "#" + BitConverter.ToString(new byte[] { c32.r, c32.g, c32.b }).Replace("-", "");
        }
    }
}
