namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Marks a data view entry that starts when Init gives it data, not at Start.
    /// </summary>
    public interface IDeInit
    {
    }
}
