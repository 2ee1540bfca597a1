/*
 * Checks a candidate password against configurable length and character-class rules, and renders
 * those rules as a bullet list for display. IsValidPassword builds a new anchored regular
 * expression from the current field values on every call, so a changed field takes effect on the
 * next check.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Password Policies for AWS Cognito.
    ///
    /// See https://docs.aws.amazon.com/cognito/latest/developerguide/authentication-flow.html
    /// </summary>
    [System.Serializable]
    public class PasswordPolicy
    {
        public int MinimumLength;
        public bool RequireUppercase;
        public bool RequireLowercase;
        public bool RequireNumbers;
        public bool RequireSymbols;

        public bool IsValidPassword(string password)
        {
            // The anchor pins every lookahead added below to the start of the string, so each one
            // scans the whole password independently.
            var pattern = "^";

            if (RequireLowercase)
            {
                pattern += "(?=.*[a-z])";
            }

            if (RequireUppercase)
            {
                pattern += "(?=.*[A-Z])";
            }

            if (RequireNumbers)
            {
                pattern += @"(?=.*\d)";
            }

            if (RequireSymbols)
            {
                pattern += @"(?=.*[\^$*.[\]{}()?\-""!@#%&/\\,><':;|_~`])";
            }

            // Each enabled lookahead only asserts that one character of its class appears
            // somewhere. This final class limits every character to letters, digits and the listed
            // symbols and enforces the length: MinimumLength 8 yields {8,}, so a 7-character
            // password fails even if all classes are present.
            pattern += @"[A-Za-z\d=+\^$*.[\]{}()?\-""!@#%&/\\,><':;|_~`]{";
            pattern += MinimumLength.ToString();
            pattern += ",}$";

            var regex = new Regex(pattern);
            return regex.IsMatch(password);
        }

        public string PolicyString()
        {
            var strs = new List<string>();
            strs.Add($"- minimum length: {MinimumLength}");
            if (RequireLowercase) { strs.Add($"- lower case"); }
            if (RequireUppercase) { strs.Add($"- upper case"); }
            if (RequireNumbers) { strs.Add($"- numbers"); }
            if (RequireSymbols) { strs.Add($"- symbols"); }

            // Lines are joined with newlines, and the minimum-length line always comes first.
            return string.Join("\n", strs) ?? "";
        }
    }
}
