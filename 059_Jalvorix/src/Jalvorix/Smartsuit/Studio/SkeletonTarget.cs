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
    /// <summary>
    /// NONE is not zero; DEFAULT is what an unset SkeletonTarget field holds.
    /// </summary>
    NONE = 1000,
}
}
