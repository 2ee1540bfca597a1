namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    /// <summary>
    /// Int form of MaxNumberBehaviour, raising a UnityEventInt.
    /// </summary>
    public class MaxIntBehaviour : MaxNumberBehaviour<int, UnityEventInt>
    {
        
    }
}
