/*
 * Holds regex patterns. Validate passes text when any pattern matches it, so an empty list rejects
 * all text.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[CreateAssetMenu(fileName = "newRegexValidaor.Asset", menuName = "Studio/Other/Regex validator", order = 2)]
public class RegexValidator : ScriptableObject
{
    public List<string> patterns = new List<string>();

    public bool Validate(string text)
    {
        foreach (var item in patterns)
        {
            var regex = new Regex(item);
            // IsMatch looks anywhere in the text, so "\d" accepts "a1b" unless the pattern is
            // anchored with ^ and $.
            if (regex.IsMatch(text))
            {
                return true;
            }
        }
        return false;
    }
}
