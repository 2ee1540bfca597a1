/*
 * Chooses which Text to style: one named Text or Placeholder under an InputField parent, when its
 * flag is set, or a label with no InputField parent.
 */
using System;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct StyleTextRules
{
    public bool updateInputFieldsText;
    public bool updateInputFieldsPlaceholder;
    public bool updateLabels;

    public bool Supports(Text text)
    {
        var parentInput = text.transform.parent.GetComponentPerformance<InputField>();
        if (updateInputFieldsText && parentInput && text.name == "Text")
        {
            return true;
        }

        if (updateInputFieldsPlaceholder && parentInput && text.name == "Placeholder")
        {
            return true;
        }

        if (updateLabels && !parentInput)
        {
            return true;
        }

        // For example, a Text named Label under an InputField matches no rule and returns false.
        return false;
    }
}
