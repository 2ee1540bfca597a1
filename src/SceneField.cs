using System;
using UnityEngine;

/// <summary>
/// A scene picked in the inspector, kept by name.
/// </summary>
[Serializable]
public class SceneField
{
    [SerializeField] private string sceneName = "";

    public static implicit operator string(SceneField sceneField) { return sceneField.sceneName; }
}
