/*
 * Int form of MinNumberBehaviour, raising a UnityEventInt.
 */
namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class MinIntBehaviour : MinNumberBehaviour<int, UnityEventInt>
    {
    
    }
}
