/// <summary>
/// Curve indices the foot-locking filters key per foot: curve 0 is the left foot, curve 1 the
/// right.
/// </summary>
public static class SkeletonMapping
{
    public const int LEFT_FOOT_FILTER = 0;
    public const int RIGHT_FOOT_FILTER = 1;
}
