/*
 * Scriptable asset that lists dropdown entries for radio band values and maps a stored enum number
 * back to its position in the list.
 */
using Jalvorix.Smartsuit.Usb;
using NorreNix;
using UnityEngine;


[CreateAssetMenu(fileName = "RsiBandEntries.Asset", menuName = "Studio/Dropdown entries/Rsi Band", order = 0)]
public class DropdownEntriesRsiBand : DropdownEntriesGeneric<HubConfiguration.RsiBand, RsiBandEntry>
{
    public override int GetEntryIndex(int index)
    {
        // The incoming int is treated as the enum value, not as a list position.
        HubConfiguration.RsiBand target = (HubConfiguration.RsiBand)index;

        // Linear search; the first entry whose value matches wins. If nothing matches, or the list
        // is empty, it returns 0, so the first entry is selected.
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
public class RsiBandEntry : Entry<HubConfiguration.RsiBand>
{
}
