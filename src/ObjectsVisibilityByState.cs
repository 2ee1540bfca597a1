/*
 * Asset that passes only when every listed StudioGlobalState passes. An empty array passes.
 */
using System.Linq;
using Studio.Scripts.Definitions;
using UnityEngine;

public class ObjectsVisibilityByState : ScriptableObject
{
    public StudioGlobalState[] states;
    public bool Pass()
    {
        return states.FirstOrDefault(s => !s.Pass()) == null;
    }
}
