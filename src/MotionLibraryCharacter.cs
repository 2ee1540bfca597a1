/*
 * A serializable character entry that pairs a prefab with a name and an artist; the name serves as
 * the lookup value.
 */
using System;
using UnityEngine;
using Jalvorix.Smartsuit;

[Serializable]
internal class MotionLibraryCharacter : IValuable
{
    public GameObject CharacterPrefab;
    public string Name;
    public string ArtistName;

    public string AsValue()
    {
        return Name;
    }
}
