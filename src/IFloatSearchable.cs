/// <summary>
/// Contract for objects that yield a single float value.
/// </summary>
public interface IFloatSearchable
{
    float GetValue();
}
