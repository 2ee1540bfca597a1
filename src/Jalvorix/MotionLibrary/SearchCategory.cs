/*
 * A search category with its sub-category names and display colour. It is filled either by Unity
 * serialization through the private fields or by parsing a JSON object, and AsValue exposes its
 * name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix.MotionLibrary.Extensions;
using static MLDebug;

namespace Jalvorix.MotionLibrary
{
    [Serializable]
    public class SearchCategory : IValuable
    {
        [SerializeField] private string _name;
        [SerializeField] private List<string> _subCategories;
        [SerializeField] private Color _color;
        [SerializeField] private string _colorHex;

        public string Name { get => _name; set => _name = value; }
        public List<string> SubCategories { get => _subCategories; set => _subCategories = value; }
        public Color Color { get => _color; set => _color = value; }
        public string ColorHex { get => _colorHex; set => _colorHex = value; }

        public SearchCategory() {}

        public SearchCategory(JObject json)
        {
            // Reads the category, sub_categories and color keys. A missing key leaves that
            // property null, and a missing colour falls back to grey. Any exception is logged, and
            // the object keeps whatever was set before the exception.
            try
            {
                Name = json["category"]?.ToObject<string>();
                SubCategories = json["sub_categories"]?.ToObject<List<string>>();
                ColorHex = json["color"]?.ToObject<string>();
                Color = ColorHex?.ToColor() ?? Color.grey;
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        public string AsValue() => Name;
    }
}
