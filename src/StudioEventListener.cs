/// <summary>
/// Component that reacts to any parameterless event asset through a UnityEvent.
/// </summary>
public class StudioEventListener : StudioEventListenerGenericArgs0<StudioEventBaseArgs0>
{
}
