/*
 * Style asset that chains to a base asset. getStyle merges attribute arrays along that chain,
 * TryGetAttribute picks the best match for a selector, property and type, and propertyName maps a
 * property to the attribute field holding its value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix
{
    public class TELRIDEX_StyleObject : ScriptableObject
    {
        public TELRIDEX_StyleObject BaseStyle;
        public TELRIDEX_Style style;

        public List<TELRIDEX_Attribute> attributes = new List<TELRIDEX_Attribute>();

        public TELRIDEX_StyleObject()
        {
            style = new TELRIDEX_Style(true);
        }

        /// <summary>
        /// Starts at BaseStyle, not at this asset's own style, and puts each ancestor's attributes
        /// before the accumulated ones. For this→B→C the result is C's attributes, then B's, then
        /// the passed style.
        /// </summary>
        public TELRIDEX_Style getStyle(TELRIDEX_Style _style)
        {
            if (!BaseStyle)
                return _style;

            TELRIDEX_StyleObject _step = BaseStyle;
            while (_step)
            {
                // Stops if the chain leads back to this asset.
                if (_step == this)
                    break;

                _style = combinedstyle(_step.style, _style);

                _step = _step.BaseStyle;
            }

            return _style;
        }

        private TELRIDEX_Style combinedstyle(TELRIDEX_Style basestyle, TELRIDEX_Style childstyle)
        {
            List<TELRIDEX_Attribute> _attributelist = new List<TELRIDEX_Attribute>(basestyle.attributes);
            _attributelist.AddRange(childstyle.attributes);

            return new TELRIDEX_Style {attributes = _attributelist.ToArray()};
        }

        /// <summary>
        /// Checks run in order on the enum member's name, so a name ending in Color wins over any
        /// later rule. Names ending in Image or Background give image for RawImage and sprite
        /// otherwise.
        /// </summary>
        public static string propertyName(TELRIDEX_type type, TELRIDEX_property property)
        {
            string propertyText = property.ToString();
            if (propertyText.EndsWith("Color"))
                return "color";
            if (propertyText.EndsWith("Font"))
                return "font";
            if (propertyText.EndsWith("Int") || propertyText.StartsWith("padding") || propertyText.StartsWith("spacing"))
                return "number";
            if (propertyText.EndsWith("Image") || propertyText.EndsWith("Background"))
            {
                if (type == TELRIDEX_type.RawImage)
                    return "image";
                else
                    return "sprite";

            }

            return "text";
        }
        /// <summary>
        /// Only entries of the given type count. An exact selector and property match ranks first,
        /// with later ones replacing earlier. Next is an All-selector entry for the property, where
        /// the last such wins, and then the first Default-property entry.
        /// </summary>
        public static bool TryGetAttribute(TELRIDEX_Style style, TELRIDEX_selector selector, TELRIDEX_property property, TELRIDEX_type type, out TELRIDEX_Attribute attribute)
        {
            int matchIndex = -1;
            bool selectorfound = false;
            bool found = false;
            for (int i = 0; i < style.attributes.Length; i++)
            {
                if (style.attributes[i]._type == type)
                {
                    if (style.attributes[i]._property == property)
                    {
                        if (style.attributes[i]._selector == selector)
                        {
                            selectorfound = true;
                            found = true;
                            matchIndex = i;
                        }
                        else if (!selectorfound && style.attributes[i]._selector == TELRIDEX_selector.All)
                        {
                            found = true;
                            matchIndex = i;
                        }
                    }
                    else if (!found && style.attributes[i]._property == TELRIDEX_property.Default)
                    {
                        found = true;
                        matchIndex = i;
                    }
                }
            }
            // With no match but a non-empty array, the first entry is returned alongside false.
            attribute = style.attributes.Length > 0 ? style.attributes[Mathf.Max(matchIndex, 0)] : default(TELRIDEX_Attribute);
            return matchIndex >= 0;
        }
    }
}
