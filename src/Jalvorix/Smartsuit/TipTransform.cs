using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /*
     * This class simply saves a Transform value along with the GameObject.
     */
    public class TipTransform : MonoBehaviour
    {
        /// <summary>
        /// Only stores the reference; nothing in this class reads or updates it.
        /// </summary>
        public Transform tip;
    }
}
