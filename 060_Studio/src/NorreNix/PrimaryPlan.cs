namespace NorreNix
{
    /// <summary>
    /// Values rise with plan level; UNKNOWN is 0.
    /// </summary>
    public enum PrimaryPlan
    {
        UNKNOWN = 0,
        INTRO = 1,
        BASIC = 2,
        PLUS = 3,
        PRO = 4,
        ENTERPRISE = 5,
    }
}
