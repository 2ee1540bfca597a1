/// <summary>
/// A sample with a time.
/// </summary>
public interface ITime
{
    float Timestamp { get; }
}
