/// <summary>
/// Exposes a single float value through a parameterless GetValue call.
/// </summary>
internal interface IFloatSearchable
{
    float GetValue();
}
