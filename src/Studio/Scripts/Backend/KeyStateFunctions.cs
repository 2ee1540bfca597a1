/*
 * Exposes KeyState.AddKeyInterrupt as an asset method, passing the calling GameObject straight
 * through.
 */
using Jalvorix;
using UnityEngine;

namespace Studio.Scripts.Backend
{
    [CreateAssetMenu(order = 100, fileName = "KeyStateFunctions.asset", menuName = "Studio/Backend/Key state functions")]
    public class KeyStateFunctions : ScriptableObject
    {
        public void AddKeyInterrupt(GameObject obj) => KeyState.AddKeyInterrupt(obj);
    }
}
