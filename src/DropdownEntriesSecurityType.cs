/*
 * Scriptable asset that lists dropdown entries for network security types and turns a stored enum
 * number into its position in that list.
 */
using Jalvorix.Smartsuit.Usb;
using NorreNix;
using UnityEngine;


[CreateAssetMenu(fileName = "SecurityTypeEntries.Asset", menuName = "Studio/Dropdown entries/Security type", order = 0)]
public class DropdownEntriesSecurityType : DropdownEntriesGeneric<HubConfiguration.SecurityType, SecurityEntry>
{
    public override int GetEntryIndex(int index)
    {
        // The int is cast to the enum, so it must be the enum value, not a list position.
        HubConfiguration.SecurityType target = (HubConfiguration.SecurityType) index;

        // The first matching entry gives the position. With no match, or an empty list, it returns
        // 0 and the first entry is selected.
        for (int i = 0; i < entries.Count; i++)
        {
            if (target == entries[i].value)
            {
                return i;
            }
        }

        return 0;
    }
}


[System.Serializable]
public class SecurityEntry : Entry<HubConfiguration.SecurityType>
{
}
