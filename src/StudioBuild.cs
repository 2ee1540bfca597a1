using UnityEngine;

/// <summary>
/// Editions of the studio; BuildElement keeps an object only in the editions it lists.
/// </summary>
public enum StudioBuildType
{
    Studio
}

/// <summary>
/// The edition this build is; the scene's StudioBuild sets it when it wakes.
/// </summary>
public static class Build
{
    public static StudioBuildType buildType;
}

/// <summary>
/// Scene object that picks the edition, in the editor and in the player.
/// </summary>
[ExecuteInEditMode]
public class StudioBuild : MonoBehaviour
{
    public StudioBuildType buildType;

    void Awake()
    {
        Build.buildType = buildType;
    }
}
