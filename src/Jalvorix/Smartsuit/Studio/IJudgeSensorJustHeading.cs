namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// A sensor inspector that judges headings only, switched on and off from diagnostics.
    /// </summary>
    public interface IJudgeSensorJustHeading
    {
        bool enabled { get; set; }
    }
}
