namespace Jalvorix.Smartsuit.Studio.Filters
{
    /// <summary>
    /// Foot index of the locking filters: 0 left, 1 right.
    /// </summary>
    public enum StepFoot
    {
        LEFT = 0,
        RIGHT = 1
    }
}
