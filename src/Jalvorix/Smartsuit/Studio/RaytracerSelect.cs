/*
 * Each frame, casts a ray from the mouse through a camera and finds the SelectableBehaviour on the
 * rigidbody it hits. When the hovered target changes, it calls RemoveSelectable on the previous
 * target and AddSelectable on the new one. This keeps at most one target registered by this
 * component at a time. A miss, or disabling the component, clears the current target.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    
    public class RaytracerSelect : MonoBehaviour
    {
        [SerializeField] private BoolVariable mirror;
        [SerializeField] private Camera _camera;

        [System.NonSerialized]
        private SelectableBehaviour currentTarget;
        
        void Update()
        {
            Vector3 pos = Input.mousePosition;
            if (mirror.Value)
            {
                // Mirroring flips the screen x coordinate, so with a 1920-pixel-wide screen a
                // mouse at x 100 casts from x 1820.
                pos.x = Screen.width - pos.x;
            }

            Ray ray = _camera.ScreenPointToRay(pos, Camera.MonoOrStereoscopicEye.Mono);
            Debug.DrawRay(ray.origin, ray.direction, Color.yellow);
            
            if (UnityEngine.Physics.Raycast(ray, out RaycastHit raycastHit))
            {
                // Only the hit's rigidbody is searched, so a collider without a rigidbody gives a
                // null target just like a miss.
                var target =raycastHit.rigidbody?.GetComponentPerformance<SelectableBehaviour>();
                if (target == null)
                {
                    target = null;
                }

                // The target is unchanged when both are null or both are the same object, and then
                // nothing is called.
                if(target == null && currentTarget != null) {
                    currentTarget.RemoveSelectable();
                    currentTarget = null;
                    
                    
                } else  if(target != null && currentTarget == null) {
                    target.AddSelectable();
                    currentTarget = target;
                } else  if(target != null && currentTarget != null && target != currentTarget) {
                    currentTarget.RemoveSelectable();
                    target.AddSelectable();
                    currentTarget = target;
                }

            }else if(currentTarget != null) {
                currentTarget.RemoveSelectable();
                currentTarget = null;
            }
        }


        private void OnDisable()
        {
            // Releasing here keeps a target from staying in the shared list after hover tracking
            // stops.
            if (currentTarget != null)
            {
                currentTarget.RemoveSelectable();
                currentTarget = null;
            }
        }
    }
}
