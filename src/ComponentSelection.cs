/*
 * Flags that choose which selectable kinds a style touches; Get checks a type, or any subclass of
 * it, against Button, then Toggle, then InputField.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public struct ComponentSelection
{
    public bool buttons;
    public bool toggles;
    public bool inputFields;

    public bool Get(Type type)
    {
        if (type.IsSubclassOf(typeof(Button)) || type == typeof(Button))
        {
            return buttons;
        }

        if (type.IsSubclassOf(typeof(Toggle)) || type == typeof(Toggle))
        {
            return toggles;
        }

        if (type.IsSubclassOf(typeof(InputField)) || type == typeof(InputField))
        {
            return inputFields;
        }

        // Any other Selectable type, such as a Slider, throws here.
        throw new UnityException($"Selectable is not recognized");
    }
}
