namespace Jalvorix.Smartsuit.Usb
{
    /// <summary>
    /// The query of a USB function that takes no input.
    /// </summary>
    public struct QueryEmpty
    {
    }
}
