using UnityEngine;

/// <summary>
/// This is the base of all scriptables carrying information, variables, events, prefabs and scenes extend from here
/// </summary>
public abstract class Triggerable : ScriptableObject
{
}
