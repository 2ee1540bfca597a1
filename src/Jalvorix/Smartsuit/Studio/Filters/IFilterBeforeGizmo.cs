namespace Jalvorix.Smartsuit.Studio.Filters {
public interface IFilterBeforeGizmo {
    // Propagation to all actors.
    void Do(Filter filter);

    void OnLoop(Filter filter);
    /// <summary>
    /// A plain method: this interface is not IDisposable, so using statements cannot take it.
    /// </summary>
    void Dispose();
}
}
