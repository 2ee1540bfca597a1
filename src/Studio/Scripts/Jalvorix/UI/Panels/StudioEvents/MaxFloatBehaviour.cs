/*
 * Float form of MaxNumberBehaviour, raising a UnityEventFloat.
 */
namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class MaxFloatBehaviour : MaxNumberBehaviour<float, UnityEventFloat>
    {
        
    }

}
