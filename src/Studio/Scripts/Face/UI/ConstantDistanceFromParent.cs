/*
 * Each LateUpdate keeps this object `up` units above its parent along world up, ignoring the
 * parent's rotation.
 */
using UnityEngine;

namespace Studio.Scripts.Face.UI
{
    public class ConstantDistanceFromParent : MonoBehaviour
    {
        public float up;

        private void LateUpdate()
        {
            transform.position = transform.parent.position + Vector3.up * up;
        }
    }
}
