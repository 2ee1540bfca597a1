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
        // The names other parts use for the same plans.
        unknown = UNKNOWN,
        Basic = BASIC,
        plus = PLUS,
        pro = PRO,
        enterprise = ENTERPRISE,
        // Plans outside the levels above.
        Trial = 6,
        start,
        full,
        edu,
        Free,
        SMARTSUIT_PRO_INACTIVE,
    }
}
