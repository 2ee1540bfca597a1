/*
 * A creatable, serializable asset type that makes the generic Variable hold a Vector3.
 */
using UnityEngine;

namespace Studio.Scripts.Definitions.Variables
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Vector3Variable.Asset", menuName = "Studio/Variables/Vector3", order = 0)]
    public class Vector3Variable : Variable<Vector3>
    {
    }
}
