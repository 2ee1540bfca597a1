/*
 * Float form of MinNumberBehaviour, raising a UnityEventFloat.
 */
namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
    public class MinFloatBehaviour : MinNumberBehaviour<float, UnityEventFloat>
    {
        
    }

}
