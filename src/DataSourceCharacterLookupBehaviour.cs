/*
 * Resolves a character name to its prefab and passes that prefab to onLookUp.
 */
using System;
using Jalvorix.MotionLibrary.Properties;
using UnityEngine;

[Serializable]
internal class DataSourceCharacterLookupBehaviour : DataSourceLookupBehaviour<MotionLibraryCharacter>
{
    [SerializeField]
    protected UnityEventGameObject onLookUp;

    public override void LookUp(string value)
    {
        var prefab = FindValue(value)?.CharacterPrefab;
        // Falls back to the first entry's prefab when the name is not found or the match has no
        // prefab.
        onLookUp?.Invoke(prefab ?? DataSource[0].CharacterPrefab);
    }
}
