/*
 * Draws a marker mesh on whichever foot bone the first sensor's behaviour names, once per frame in
 * LateUpdate. When the chosen foot changes, the mesh scale jumps by 1.2 and then eases back toward
 * the public scale. It can also draw a case mesh at every sensor pose. LateUpdate stores the foot
 * bone and raises the swapped flag, and OnDrawGizmos reads both. From the avatar's foot
 * dimensions, OnDrawGizmos draws two spheres joined by a line and recomputes the lock-plane cross
 * once after each swap.
 */
using Jalvorix.Structs;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class FootLockingShow : SmartsuitLinked<SmartsuitStudioActor>
    {

        public meshGroup mesh;
        public meshGroup _VirtualSensor;
        public bool drawSensorCases = true;

        public float scale = 1;
        /// <summary>
        /// Scale actually used for the foot mesh; it is multiplied by 1.2 on each foot change and
        /// lerped back toward scale every frame.
        /// </summary>
        float realscale = 1;
        /// <summary>
        /// Starts true so the first gizmo pass computes lockplane. It is set again on each foot
        /// change and cleared by OnDrawGizmos once lockplane has been recomputed.
        /// </summary>
        bool swapped = true;
        /// <summary>
        /// Starts false, so if the first sensor reports the right foot, the first frame already
        /// counts as a swap.
        /// </summary>
        bool RightFoot = false;

        ScaleAvatar scaler;




        /// <summary>
        /// Set by LateUpdate and read by OnDrawGizmos, so gizmos draw nothing until LateUpdate has
        /// run at least once with sensors present.
        /// </summary>
        Transform foot;
        Vector3 lockplane;
        void Start()
        {
            scaler = actor.GetComponentInChildren<ScaleAvatar>();
        }

        private void LateUpdate()
        {

            if (!actor.actorVisible)
            {
                return;
            }

            if (currentState.sensors == null)
            {
                return;
            }
            if (currentState.sensors.Length == 0) return;
            // Only the first sensor decides the foot. Any behaviour other than RightFoot or
            // LeftFoot leaves Right false, so the left foot is chosen.
            var X = currentState.sensors[0];
            bool Right = false;
            switch (X.behavior)
            {

                case (int)Jalvorix.Smartsuit.SensorBehaviour.RightFoot:
                    Right = true;
                    break;
                case (int)Jalvorix.Smartsuit.SensorBehaviour.LeftFoot:
                    Right = false;
                    break;
            }
            if (Right != RightFoot)
            {
                RightFoot = Right;
                // Each swap compounds the current scale: 1.0 becomes 1.2, and a second swap before
                // it settles turns 1.1 into 1.32.
                realscale *= 1.2f;
                swapped = true;
            }

            foot = actor.Bone(RightFoot ? HumanBodyBones.RightFoot : HumanBodyBones.LeftFoot);
            if (mesh.Ready) Graphics.DrawMesh(mesh.mesh, Matrix4x4.TRS(foot.position, foot.rotation, Vector3.one * realscale), mesh.material, 0);

            // Mathf.Lerp clamps t to [0,1]. At 60 fps t is 0.25, so a gap of 0.2 to scale shrinks
            // to 0.15 in one frame. At frame times above about 67 ms, t reaches 1 and realscale
            // snaps to scale.
            realscale = Mathf.Lerp(realscale, scale, Time.deltaTime * 15);



            if (drawSensorCases && _VirtualSensor.Ready)
            {
                foreach (var ss in currentState.sensors)
                {

                    // Each case is drawn at unit scale, independent of realscale.
                    var T = Matrix4x4.TRS(ss.UnityPosition, ss.UnityQuaternion, Vector3.one);
                    Graphics.DrawMesh(_VirtualSensor.mesh, T, _VirtualSensor.material, 0);
                }
            }

        }

        private void OnDrawGizmos()
        {
            if (!actor)
            {
                return;
            }
            if (!actor.actorVisible)
            {
                return;
            }

            if (foot == null || scaler == null)
            {
                return;
            }
            // The foot measurements come from the avatar scaler found in Start. Without it, the
            // earlier null check skips all gizmos.
            var heelOffset = scaler.AvatarBody._foot_heel_offset;
            var length = scaler.AvatarBody._foot_length;
            var width = scaler.AvatarBody._foot_width;
            var height = scaler.AvatarBody._foot_height;

            var r = width / 2;

            var T = Matrix4x4.TRS(foot.position, foot.rotation, Vector3.one);

            // With heelOffset 0.05, length 0.25, width 0.1 and height 0.08, r is 0.05, h is
            // (0,-0.15,0.03) and t is (0,0,0.03). The two centres sit one radius inside the ends
            // of the foot and one radius below its height.
            var h = new Vector3(0, heelOffset - length + r, (height - r));
            var t = new Vector3(0, heelOffset - r, (height - r));



            var H = (Vector3)(T * h);
            var G = (Vector3)(T * t);




            // Lockplane is only refreshed after a foot change, so between swaps the cross stays
            // where it was last placed.
            if (swapped)
            {
                // Takes whichever of the two transformed centres has the smaller y, then lowers it
                // by one radius to the bottom of that sphere.
                lockplane = H.y < G.y ? H : G;
                lockplane.y -= r;
                swapped = false;
            }



            Gizmos.color = Color.red;
            Gizmos.DrawRay(lockplane, Vector3.forward);
            Gizmos.DrawRay(lockplane, Vector3.back);
            Gizmos.DrawRay(lockplane, Vector3.left);
            Gizmos.DrawRay(lockplane, Vector3.right);


            // Set after the rays are drawn so the rays keep the previous matrix. The line and
            // spheres below use foot-local h and t with T applied by the gizmo matrix.
            Gizmos.matrix = T;
            Gizmos.color = Color.green;
            Gizmos.DrawLine(h, t);
            // The lower sphere, the same one used for lockplane, is drawn red and the other
            // yellow.
            Gizmos.color = H.y < G.y ? Color.red : Color.yellow;
            Gizmos.DrawWireSphere(h, r);
            Gizmos.color = H.y < G.y ? Color.yellow : Color.red;
            Gizmos.DrawWireSphere(t, r);


        }


    }
}
