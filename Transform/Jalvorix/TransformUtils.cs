using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix
{
    public class TransformUtils : MonoBehaviour
    {
        /// <summary>
        /// Static list shared by every caller across the whole process.
        /// </summary>
        public static List<Transform> allTransforms = new List<Transform>();
    }
}
