using System;
using System.Globalization;
using NorreNix;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix {
	public static class Colors
	{
		/// <summary>
		/// Defines the red brand color. 253, 81, 90
		/// </summary>
		public static Color Red = new Color32(253, 81, 90, 255);

		/// <summary>
		/// Defines the green brand color. 77, 227, 163
		/// </summary>
		public static Color Green = new Color32(77, 227, 163, 255);
		
		/// <summary>
		/// Defines the blue brand color. 111, 186, 227
		/// </summary>
		public static Color Blue = new Color32(111, 186, 227, 255);
		
		/// <summary>
		/// Defines the white brand color. 255, 255, 255
		/// </summary>
		public static Color White = new Color32(255, 255, 255, 255);
		
		/// <summary>
		/// Defines the black brand color. 0, 0, 0
		/// </summary>
		public static Color Black = new Color32(0, 0, 0, 255);
		
		/// <summary>
		/// Defines the yellow brand color. 253, 253, 90
		/// </summary>
		public static Color Yellow = new Color32(253, 253, 90, 255);
		
		/// <summary>
		/// Defines the lightGrey brand color. 188, 188, 188
		/// </summary>
		public static Color LightGrey = new Color32(188, 188, 188, 255);
		
		/// <summary>
		/// Defines the lightGreyTrans brand color. 77, 77, 77
		/// </summary>
		public static Color LightGreyTrans = new Color32(77, 77, 77, 255);
		
		/// <summary>
		/// Defines the almostWhite brand color. 216, 216, 216
		/// </summary>
		public static Color AlmostWhite = new Color32(216, 216, 216, 255);

		/// <summary>
		/// Defines the studio grey color. 40, 40, 40
		/// </summary>
		public static Color StudioGrey = new Color32(40, 40, 40, 255);

		/// <summary>
		/// Defines the studio trasparent color.
		/// </summary>
		public static Color Transparent = new Color32(0, 0, 0, 0);

		/// <summary>
		/// Defines the normal text color. 144, 144, 144
		/// </summary>
		public static Color textNormal = new Color32(144, 144, 144, 255);

		/// <summary>
		/// Defines the orange color. 255, 165, 0
		/// </summary>
		public static Color Orange = new Color32(255, 165, 0, 255);
		
		/// <summary>
		/// Alpha here is 0-1, unlike the 0-255 byte alpha taken by GreenA, WhiteA and LightGreyA.
		/// </summary>
		public static Color ToColor(this Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, alpha);
		}

		/// <summary>
		/// Returns green with the given alpha value
		/// </summary>
		public static Color GreenA(byte a)
		{
			// Repeats the RGB of Green, so keep the two in step if either changes.
			return new Color32(77, 227, 163, a);
		}
		
		/// <summary>
		/// Returns white with the given alpha vaule. You can also use the "ToColor(alpha)" function for other than white.
		/// </summary>
		public static Color WhiteA(byte a)
		{
			return new Color32(255, 255, 255, a);
		}
		
		public static Color LightGreyA(byte a)
		{
			// Repeats the RGB of LightGrey, so keep the two in step.
			return new Color32(188, 188, 188, a);
		}

		
		
		
		/// <summary>
		/// Returns a color with random RGB
		/// </summary>
		public static Color Random {
			get
			{
				// The three-argument constructor leaves alpha at 1, so the result is always
				// opaque.
				return new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.RandomRange(0f, 1f), UnityEngine.Random.RandomRange(0f, 1f));
			}
		}

		public enum ColorBlockValue {
			Normal,
			Highlighted,
			Pressed,
			Disabled,
		}

		/// <summary>
		/// Sets an specified color to an specified color block change value that is connected to the given button
		/// </summary>
		public static void ChangeButtonColor(Button button, ColorBlockValue change, Color setcolor){
			// ColorBlock is a struct, so this is a copy. The change only takes effect when it is
			// assigned back below. An unknown value returns without touching the button.
			ColorBlock cb = button.colors;
			switch (change) {
				case ColorBlockValue.Normal:
					cb.normalColor = setcolor;
					break;
				case ColorBlockValue.Highlighted:
					cb.highlightedColor = setcolor;
					break;
				case ColorBlockValue.Pressed:
					cb.pressedColor = setcolor;
					break;
				case ColorBlockValue.Disabled:
					cb.disabledColor = setcolor;
					break;
				default:
					return;
			}
			button.colors = cb;
		}
        
        public static Color WebColor(string hex){
            var col = new Color();
            // Any string ColorUtility cannot parse gives white rather than an error.
            if (ColorUtility.TryParseHtmlString(hex, out col)){
                return col;
            }
            else{
                return Color.white;
            }
        }

        /// <summary>
        /// Returns color from HEX Color8.
        /// </summary>
        /// <param name="hexstring">String containing hex color information.</param>
        /// <returns>Returns color containing rgba from hex value.</returns>
        public static Color Parse(string hexstring)
        {
            // Strips one "#" and then one "0x" prefix. Only six hex digits are accepted and alpha
            // is always 255, so "#E0AA46" gives 224, 170, 70. Non-hex digits make byte.Parse
            // throw, and a null string throws on StartsWith.
            if (hexstring.StartsWith("#")) {
                hexstring = hexstring.Substring(1);
            }
            if (hexstring.StartsWith("0x")) {
                hexstring = hexstring.Substring(2);
            }
            if (hexstring.Length != 6)
            {
                throw new Exception(string.Format("{0} is not a valid color string.", hexstring));
            }
            byte r = byte.Parse(hexstring.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hexstring.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hexstring.Substring(4, 2), NumberStyles.HexNumber);

            return new Color32(r, g, b, 255);
        }
        
        public static Color AlphaChange(this UnityEngine.Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        /// <summary>
        /// Color is a struct, so the caller's value is left unchanged and the modified copy is
        /// returned.
        /// </summary>
        public static Color Alpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
        
        public static Color ContrastingColor(this Color color)
        {
            // Returns black only when every channel exceeds 0.7 (about 179 of 255). Alpha is
            // ignored.
            if (color.r > 0.7f && color.g > 0.7f && color.b > 0.7f) {
                return Color.black;
            }
            return Color.white;
        }
        
        public static class Filter{

            public static Color Walk_LeftFootTrack = new Color32(61, 210, 109, 255);
            public static Color Walk_RightFootTrack = new Color32(61, 109, 210, 255);
            public static Color ToeColor = new Color32(211, 202, 82, 255);
            public static Color DriftFix = new Color32(184,74,134,255);
            public static Color TreadmillColor = new Color32(101, 166, 188, 255);
            public static Color MonkeyColor = new Color32(101, 166, 188, 255);
            public static Color Generic_Smooth = new Color32(52, 221, 214, 255);
            public static Color TestGreen = new Color32(0, 255, 0, 255);
            public static Color JointLimitColor = new Color32(47, 199, 185, 255);
            public static Color IKBodySmoothColor = new Color(1f, 0.5f, 0.2f);
            public static Color KneePopFilter = new Color(0.8549020f, 0.4588235f, 0.7960784f);
        }

        public static class Plan {

            /// <summary>
            /// These are parsed when the class is first used, so a malformed literal here makes
            /// that first use throw. Intro and Pro share the same colour.
            /// </summary>
            public static Color Unknown = Parse("#545454");
            
            public static Color Intro = Parse("#E0AA46");
            
            public static Color Basic = Parse("#2D905D");
            
            public static Color Plus = Parse("#213D69");
            
            public static Color Pro = Parse("#E0AA46");
            
            public static Color Enterprise = Parse("#E16036");
            
            public static Color ToColor(PrimaryPlan plan) {
                switch (plan) {
                    case PrimaryPlan.INTRO:
                        return Colors.Plan.Intro;
                    case PrimaryPlan.BASIC:
                        return Colors.Plan.Basic;
                    case PrimaryPlan.PLUS:
                        return Colors.Plan.Plus;
                    case PrimaryPlan.PRO:
                        return Colors.Plan.Pro;
                    case PrimaryPlan.ENTERPRISE:
                        return Colors.Plan.Enterprise;
                    default:
                        // Any plan not listed above gets the Unknown grey.
                        return Colors.Plan.Unknown;
                }
            }
        }
	}
}
