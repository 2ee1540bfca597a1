namespace Jalvorix.Smartsuit.Studio.Filters
{
    public enum DynamicAction
    {
        Idle,
        Walk,
        BackWalk,
        SideWalkLeft,
        SideWalkRight,
        Run,
        Pirouette,
        IdleUneasy,
        Transition,
        Slide,
        BackKick,
        StandUp,
        ChickenDance,
        Mbappe,
        SitDown,
        /// <summary>
        /// Used as the count of actions, so new actions must go before it.
        /// </summary>
        Last,
        /// <summary>
        /// No action recognised; not counted in Last.
        /// </summary>
        Unknown
    }
}
