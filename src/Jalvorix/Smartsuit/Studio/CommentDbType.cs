namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Comment row; its table is created with the others.
    /// </summary>
    public class CommentDbType : DatabaseType
    {
    }
}
