/// <summary>
/// Listeners of StudioEvent channels, by number of arguments.
/// </summary>
public interface IStudioEventListenerBaseArgs0
{
    void OnEventRaised();
}

public interface IStudioEventListenerBaseArgs1<T>
{
    void OnEventRaised(T arg);
}

public interface IStudioEventListenerBaseArgs2<T1, T2>
{
    void OnEventRaised(T1 arg1, T2 arg2);
}
