namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Marks the library's state and data models.
    /// </summary>
    internal interface IModel
    {
    }
}
