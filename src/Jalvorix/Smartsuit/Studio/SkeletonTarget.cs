namespace Jalvorix.Smartsuit.Studio {
/// <summary>
/// Targeted skeletons
/// </summary>
public enum SkeletonTarget {
    DEFAULT = 0,
    BIPED = 1,
    MIXAMO = 2,
    HUMANIK = 10,
    NEWTON = 100,
    CLASSIC = 101,
    UnityCharacter = 200,
    UnrealCharacter = 201,
    /// <summary>
    /// The exported actor's own rig rather than one of its personalities.
    /// </summary>
    THIS_ACTOR = 300,
    /// <summary>
    /// NONE is not zero; DEFAULT is what an unset SkeletonTarget field holds.
    /// </summary>
    NONE = 1000,
}
}
