/*
 * String and colour helpers: parsing HTML colour strings, filling a texture with one colour,
 * shortening text by character count or by rendered width, trimming web addresses, and mapping tag
 * names to fixed colours. TagColor, TagColorHex and HasColorTag share one lookup, and #626262 is
 * the fallback that HasColorTag reads as "no colour".
 */
using UnityEngine;

namespace Jalvorix.MotionLibrary.Extensions {
    internal static class Extensions {

        public static Color ToColor(this string obj) {
            // The success flag of TryParseHtmlString is ignored, so input that cannot be parsed
            // returns whatever colour the parser leaves in col instead of failing.
            ColorUtility.TryParseHtmlString(obj, out Color col);
            return col;
        }

        [System.Obsolete("Use Texture2DTypeCache instead")]
        public static Texture2D ToTexture(this Color col, int width, int height) {
            Color[] pix = new Color[width * height];
            for (int i = 0; i < pix.Length; i++) pix[i] = col;

            Texture2D result = new Texture2D(width, height);
            // With a zero width or height, pix is empty, so SetPixels and Apply are skipped and
            // the texture is returned as created.
            if (width != 0 && height != 0) {
                result.SetPixels(pix);
                result.Apply();
            }

            return result;
        }

        /// <summary>
        /// Cuts by character count and then appends the postfix, so the result can be up to
        /// maxChars plus postFix.Length long; a 17-character string with the defaults keeps its
        /// first 16 characters followed by "...". A null string throws on Length.
        /// </summary>
        public static string Truncated(this string obj, int maxChars = 16, string postFix = "...") {
            if (obj.Length > maxChars) return obj.Substring(0, maxChars) + postFix;
            return obj;
        }

        public static string Truncated(this string obj, GUIStyle style, float maxWidth, string postFix = "...") {
            // The text is capitalized before it is measured, so the result starts upper-case even
            // when nothing is cut.
            string trunc = obj.Capitalized();
            bool applyPostFix = false;
            
            Vector2 size = style.CalcSize(new GUIContent(trunc));
            // Removes one trailing character per pass and measures again until the text fits; only
            // the text is measured, not the postfix appended afterwards.
            while (size.x > maxWidth) {
                applyPostFix = true;
                trunc = trunc.Substring(0, trunc.Length - 1);
                
                size = style.CalcSize(new GUIContent(trunc));    
            }

            if (!applyPostFix) return trunc;
            return trunc + postFix;
        }

        /// <summary>
        /// Only the first character is upper-cased and the rest are unchanged; null or empty input
        /// is returned as it is.
        /// </summary>
        public static string Capitalized(this string obj) {
            if (string.IsNullOrEmpty(obj)) return obj;
            
            char[] chars = obj.ToCharArray();
            chars[0] = char.ToUpper(chars[0]);
            return new string(chars);
        }
        
        public static string ShortWebsiteForm(this string obj) {
            string shortString = obj;
            
            int headIndex = obj.IndexOf("www.");
            if (headIndex > -1) {
                shortString = obj.Substring(headIndex + 4);
            }
            else {
                int protocolIndex = obj.IndexOf("://");
                if (protocolIndex > -1) shortString = obj.Substring(protocolIndex + 3);
            }

            if (shortString.Length > 0 && shortString[shortString.Length - 1] == '/') shortString = shortString.Substring(0, shortString.Length - 1);
            return shortString;
        }

        public static Color TagColor(this string obj) {
            return obj.TagColorHex().ToColor();
        }
        
        public static string TagColorHex(this string obj) {
            // Matching is case-insensitive through ToLower, and several spellings share a colour,
            // for example "Sport" and "sports", or "dance", "breakdance" and "pole dance". Any tag
            // not listed gets the grey fallback, and a null tag throws.
            string hex = obj.ToLower();
            if (hex == "male") return "#3CB0E2";
            if (hex == "female") return "#C86AC5";
            
            if(hex == "sport"||hex == "sports") return "#E59041";
            if(hex == "busta") return "#37ADAD";
            if(hex == "locomotion") return "#775CC6";
            if(hex == "dance" || hex == "breakdance" || hex == "pole dance") return "#A45CC6";
            if(hex == "everyday life") return "#3474D2";
            
            if (hex == "military") return "#339679";
            if (hex == "game") return "#8EB450";
            if (hex == "emote") return "#D2566D";
            
            if (hex == "act" || hex == "acting") return "#C5BC6C";
            if (hex == "urban") return "#A4743B";
            if (hex == "city") return "#AD9F21";
            
            if (hex == "fight" || hex == "fighting") return "#B2334A";
            if (hex == "idle" || hex == "idle moves") return "#BB6B52";

            return "#626262"; 
        }

        public static bool HasColorTag(this string obj) {
            // Depends on #626262 being the fallback in TagColorHex; a listed tag given that same
            // colour would also report false here.
            return obj.TagColorHex() != "#626262";
        }

    }
}
