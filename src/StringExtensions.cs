/*
 * Two string helpers: a Caesar shift over the full UTF-16 code unit range, and upper-casing the
 * first character.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class StringExtensions
{
    /// <summary>
    /// Works on UTF-16 code units, not letters, so any character, including surrogate halves, is
    /// shifted.
    /// </summary>
    public static string Caesar(this string source, short shift)
    {
        var alphabetEndIndex = Convert.ToInt32('\uffff');
        var alphabetBeginIndex = Convert.ToInt32('\0');

        var sourceChars = source.ToCharArray();
        for (var i = 0; i < sourceChars.Length; i++)
        {
            var index = Convert.ToInt32(sourceChars[i]) + shift;
            if (index > alphabetEndIndex)
            {
                // Wraps by subtracting 65535. For example, 65534 + 3 = 65537 becomes 2.
                index = index - alphabetEndIndex;
            }
            else if (index < alphabetBeginIndex)
            {
                // Negative results wrap upward. For example, 'A' (65) with a shift of -70 gives
                // -5, which becomes 65530.
                index = index + alphabetEndIndex;
            }
            sourceChars[i] = Convert.ToChar(index);
        }

        return new string(sourceChars);
    }

    public static string Capitalized(this string source)
    {
        // Null and empty input both give an empty string rather than an error.
        if (source == null || source.Length == 0)
        {
            return "";
        }
        
        var first = source.First();
        // ToUpper without arguments uses the current culture. Only the first character changes and
        // the rest is kept as is.
        return first.ToString().ToUpper() + source.Substring(1);
    }
}
