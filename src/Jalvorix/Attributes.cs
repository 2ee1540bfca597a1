/*
 * Serializable style data. An attribute keys a selector, element type and property to value slots
 * of several kinds, and a style is an array of attributes.
 */
using System;
using UnityEngine;

namespace Jalvorix
{
    [Serializable]
    public struct TELRIDEX_Attribute
    {
        public TELRIDEX_selector _selector;
        public TELRIDEX_type _type;
        public TELRIDEX_property _property;
        public string text;
        public Texture2D image;
        public Sprite sprite;
        public Color color;
        public int number;
        public Font font;
        public UnityEngine.Object obj;

        /// <summary>
        /// The argument is not read. Calling this constructor gives All selector and type, Default
        /// property, white color and empty text instead of zero defaults.
        /// </summary>
        public TELRIDEX_Attribute(bool parameter)
        {
            _selector = TELRIDEX_selector.All;
            _type = TELRIDEX_type.All;
            _property = TELRIDEX_property.Default;

            text = string.Empty;
            image = null;
            sprite = null;
            color = Color.white;
            number = 0;
            font = null;
            obj = null;
        }
    }

    [Serializable]
    public struct TELRIDEX_Style
    {
        public TELRIDEX_Attribute[] attributes;

        public TELRIDEX_Style(bool parameter)
        {
            attributes = new TELRIDEX_Attribute[0];
        }
    }
}
