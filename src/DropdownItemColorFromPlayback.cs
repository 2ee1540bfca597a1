/*
 * Colours an image with the profile colour of the playback suit at the dropdown's current value,
 * or at a dropdown item's index parsed from its name; the dropdown side refreshes every
 * LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownItemColorFromPlayback : DropdownItemExtension
{
    public Image img;
    public Color noSuitColor;

    protected override void ItemStart()
    {
        ApplyColor(GetIndex());
    }

    protected override void DropdownStart()
    {
        ApplyColor(Dropdown.value);
    }

    void LateUpdate()
    {
        if (IsDropdown)
        {
            ApplyColor(Dropdown.value);
        }
    }

    void ApplyColor(int index)
    {
        // An index of -1 (a name without ':') or one past the end of PlaybackAliveSuits shows
        // noSuitColor.
        if (PlaybackAliveSuits.Count <= index || index == -1)
        {
            img.color = noSuitColor;
            return;
        }

        img.color = PlaybackAliveSuits[index].dimensions.ProfileColor;
    }
}
