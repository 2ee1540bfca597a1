/*
 * Each LateUpdate turns this object to face the same way as the target, using the target's forward
 * and up rather than pointing at it. The main camera stands in when no target is set.
 */
using UnityEngine;

namespace Studio.Scripts.Face.UI
{
    public class LookAtTransform : MonoBehaviour
    {
        public Transform target;
        public bool towards;

        private void LateUpdate()
        {
            var t = target;
            if (!t)
            {
                t = Camera.main.transform;
            }

            if (!t)
            {
                return;
            }

            transform.LookAt(transform.position + t.rotation * Vector3.forward, t.rotation * Vector3.up);
        }
    }
}
