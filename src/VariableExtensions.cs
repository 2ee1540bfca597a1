/// <summary>
/// Routes initialisation checks and marks through one static BasedOnTimestampInitializer, whose run
/// ID is fixed when this class is first initialised.
/// </summary>
public static class VariableExtensions
{
    private static BasedOnTimestampInitializer initializer = new BasedOnTimestampInitializer();

    public static bool IsInitialized(this IInitializeOnTimestamp variable)
    {
        return initializer.IsInitialized(variable);
    }

    public static void MarkInitialized(this IInitializeOnTimestamp variable)
    {
        initializer.MarkAsInitialized(variable);
    }
}
