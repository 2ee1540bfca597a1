using UnityEngine;

namespace Jalvorix
{
    public static class Units
    {
        public enum UnitType
        {
            Meter, 
            Centimeter, 
            Inch,
            Foot,
            FootnInch
        }
        public const float Inch = 0.0254f; 
		public const float Foot = 0.3048f; 
		public const float Cm = 0.01f;

        public static UnitType globalDefaultUnit = UnitType.Centimeter;

        /// <summary>
        /// Converts typed text to meters. Meter input is kept as is, inch input is scaled by 0.0254,
        /// foot input by 0.3048 and every other unit by 0.01, so "12" becomes 0.3048 as inches or
        /// 0.12 as centimeters. float.Parse follows the
        /// current culture and throws on empty or non-numeric text.
        /// </summary>
        public static float Parse(this string text, UnitType type = UnitType.Meter)
        {
            if (type == UnitType.Inch)
            {
                return float.Parse(text) * Inch;
            }
            else if (type == UnitType.Foot)
            {
                return float.Parse(text) * Foot;
            }
            else if (type == UnitType.Meter)
            {
                return float.Parse(text);
            }
            else
            {
                return float.Parse(text) * Cm;
            }
        }

        /// <summary>
        /// Takes a length in meters and formats it for the given unit. For example, 1.5 m shows as
        /// "150" in centimeters, or "150.0" when decimals is set.
        /// </summary>
        public static string Display(float meter, UnitType type, bool decimals = false)
        {
            switch (type)
            {
                case UnitType.Centimeter:
                    var a = meter / Cm;
                    return a.ToString(decimals ? "0.0" : "0");
                case UnitType.Inch:
                    a = meter / Inch;
                    return a.ToString(decimals ? "0.00" : "0.0");
                case UnitType.Foot:
                    a = meter / Foot;

                   return a.ToString(decimals ? "0.000" : "0.000"); 
                // Meter and FootnInch both land here and show the raw meter value with two
                // decimals.
                default:
                    return meter.ToString("0.00");
            }
        }



        /// <summary>
        /// Uses globalDefaultUnit, so changing that static field changes how every call without an
        /// explicit unit formats its output.
        /// </summary>
        public static string Display(string meter)
        {
            return Display(float.Parse(meter), globalDefaultUnit);
        }
        public static string Display(float meter)
        {
            return Display(meter, globalDefaultUnit);
        }
        public static float Parse(string text)
        {
            return Parse(text, globalDefaultUnit);
        }
    }
}
