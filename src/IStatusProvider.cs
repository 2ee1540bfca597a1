/// <summary>
/// Something that reports a status code.
/// </summary>
public interface IStatusProvider
{
    int GetStatus();
}
