/*
 * When this component is added, Unity also adds SmartsuitActor and ScaleAvatar to the GameObject.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit
{

    [RequireComponent(typeof(SmartsuitActor))]
    [RequireComponent(typeof(ScaleAvatar))]
    public class SmartsuitScale : MonoBehaviour
    {
        SmartsuitActor actor;
        ScaleAvatar scaler;
        
        void Start()
        {
            
        }
        
    }
}
