/*
 * Builds a map of magnetic interference around a suit-driven actor and tints the affected body
 * parts. SetupAddrs pairs each incoming sensor address with a bone and a local offset.
 * FrameReceived keeps a per-sensor streak counter and a per-bone level from each frame's
 * interference flag, then mirrors those levels into the transparency mask. The cloud methods share
 * one list of Vector4 clouds, where xyz is a world position and w is a radius. Sensors spawn, grow
 * or push clouds; clouds merge, shrink with age and are drawn as meshes.
 */
using Jalvorix.Structs;
using Jalvorix.Smartsuit.Studio;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Extra
{

    internal static class Math {
        /// <summary>
        /// Returns the shortest rotation taking v1 onto v2. It uses the half-angle form: the cross
        /// product and 1 + dot are used as x, y, z, w, then scaled to unit length. For example,
        /// with v1 = forward and v2 = right, the cross is (0,1,0) and w = 1, which gives a 90° turn
        /// about the up axis.
        /// </summary>
        public static Quaternion myFromTo(Vector3 v1, Vector3 v2) {
            v1 = v1.normalized;
            v2 = v2.normalized;
            Vector3 cross = Vector3.Cross(v1, v2);
            float w = 1 + Vector3.Dot(v1, v2);
            float magnitude = Mathf.Sqrt((cross.x * cross.x) + (cross.y * cross.y) + (cross.z * cross.z) + (w * w));

            return new Quaternion(
                cross.x / magnitude,
                cross.y / magnitude,
                cross.z / magnitude,
                w / magnitude
                ); 
        }
    }
    public class MagneticClouds : SmartsuitLinked<SmartsuitStudioActor>
    {
        public float AgeSpeed = 0.1f;
        public float maxSize = 0.8f;
        public Jalvorix.Structs.meshGroup cloud;
        

        List<Vector4> clouds = new List<Vector4>();
        public float[] magnetics = new float[32];
        public SmartsuitTransparency transparency;
        MagSensor[] sensors;
        Vector3 centerposition;

        [ContextMenu("Setup")]
        void SetupAddrs() {
            
            // MagSensor is a struct, so every write below goes through the array element itself.
            // Copying an element into a local would lose the changes.
            sensors = new MagSensor[currentState.sensors.Length];
            for (int i = 0; i < currentState.sensors.Length; i++)
            {
                sensors[i].addr = currentState.sensors[i].addr;
                // Four fixed address pairs sit on either side of the hips and chest with hand-set
                // offsets. Any other address falls through to the lookup after the switch.
                switch (sensors[i].addr) {
                    case 0 : case 160 :
                        sensors[i].offset = new Vector3(-0.15f, 0.15f, -.04f);
                        sensors[i].humanbone = HumanBodyBones.Hips; sensors[i].bone = actor.Bone(HumanBodyBones.Hips);
                        continue;
                    case 128: case 161:
                        sensors[i].offset = new Vector3(0.15f, 0.15f, -.04f);
                        sensors[i].humanbone = HumanBodyBones.Hips; sensors[i].bone = actor.Bone(HumanBodyBones.Hips);
                        continue;
                    case 32: case 162:
                        sensors[i].offset = new Vector3(-0.15f, -0.1f, -.08f);
                        sensors[i].humanbone = HumanBodyBones.Chest; sensors[i].bone = actor.Bone(HumanBodyBones.Chest);
                        continue;
                    case 96: case 163:
                        sensors[i].offset = new Vector3(0.15f, -0.1f, -.08f);
                        sensors[i].humanbone = HumanBodyBones.Chest; sensors[i].bone = actor.Bone(HumanBodyBones.Chest);
                        continue;
                }
                var boneIndex = Jalvorix.Smartsuit.Smartsuit.boneIndexforAddr(sensors[i].addr);
                sensors[i].humanbone = (HumanBodyBones)boneIndex; sensors[i].bone = actor.Bone((HumanBodyBones)boneIndex);

                // Unlisted sensors sit halfway along the bone toward its first child, pulled back
                // in z by a quarter of the height. A child at (0, 0.4, 0) gives an offset of (0,
                // 0.2, -0.05). A bone with no child keeps a zero offset.
                if (sensors[i].bone && sensors[i].bone.childCount > 0) {
                    sensors[i].offset = sensors[i].bone.GetChild(0).localPosition/2;
                    sensors[i].offset.z -= Mathf.Abs(sensors[i].offset.y) / 4;
                }

            }
        }

        public override void FrameReceived(ref Frame hub) {
            base.FrameReceived(ref hub);

            if (!actor.actorVisible) return;
            // The setup is rebuilt when the sensor count changes, so that the index loop below
            // lines up with the frame's sensors.
            if (sensors == null || sensors.Length != hub.sensors.Length) {
                SetupAddrs();
            }
            bool ok = true; 
            for (int i = 0; i < hub.sensors.Length; i++) {
                // A slot whose address no longer matches is skipped for this frame, and the whole
                // table is rebuilt after the loop.
                if (hub.sensors[i].addr == sensors[i].addr) {
                    bool interfering = hub.sensors[i].MagneticInterference;
                    if (interfering)
                        sensors[i].magneticCount++;
                    else sensors[i].magneticCount = 0;

                    var boneIndex = (int)(sensors[i].humanbone);
                    if (boneIndex >= 0 && boneIndex < magnetics.Length) {
                        // Each bone's level moves by 0.1 per frame and is clamped to 0–1. Starting
                        // from 0, it takes eight interfering frames in a row to pass the 0.75 mask
                        // threshold, and clean frames drain it at the same rate.
                        magnetics[boneIndex] = Mathf.Clamp01(magnetics[boneIndex] + (interfering ? 0.1f : -0.1f));
                    }
                }
                else {
                    ok = false;
                }
            }
            if (!ok) SetupAddrs();

            if (transparency) {
                bool updated = false;
                for (int i = 0; i < transparency.magneticMask.Length; i++) {
                    // A body part is masked only while its bone level is above 0.75.
                    var newValue = magnetics[i] > 0.75f; ;
                    if (newValue != transparency.magneticMask[i])
                        updated = true;
                    transparency.magneticMask[i] = newValue;
                }
                // The transparency is refreshed only when at least one mask entry changed.
                if (updated) transparency.Refresh();
            }
        }
        private void OnDisable() {
            base.OnDisable();
            if (transparency) {
                // Clears every magnetic mask entry and refreshes once, so that no body part stays
                // marked after the component is turned off.
                for (int i = 0; i < transparency.magneticMask.Length; i++) transparency.magneticMask[i] = false;
                transparency.Refresh();
             }
        }



        void UpdateMagneticMap() {

            if (sensors == null) return;

            Vector3 center = Vector3.zero;
            for (int i = 0; i < sensors.Length; i++) {
                Vector3 sensor = sensors[i].position;
                // A sensor that is magnetic grows or creates a cloud at its world position. Any
                // other sensor pushes away a cloud that covers it.
                if (sensors[i].magnetic) SpawnCloud(sensor); else PushCloud(sensor);
                center += sensor;
            }
            center /= sensors.Length;
            centerposition = center;
            Jalvorix.Draw.Circle(center, Vector3.forward, 2, Colors.Red);
        }

        public int test;
        /// <summary>
        /// Each call tests at most one cloud, at index test, against all the others, and merges at
        /// most one overlapping pair. The index walks down one step per call. Once it passes below
        /// zero, it restarts at the last cloud.
        /// </summary>
        void CombineClouds() {
            if (clouds.Count == 0) { test = 0; return; }
            if (test<0) test = clouds.Count;
            test = Mathf.Clamp(test, 0, clouds.Count-1);

            var cloudTest = clouds[test];
            for (int i = 0; i < clouds.Count; i++) {
                if (i == test) continue;
                float treshold = cloudTest.w + clouds[i].w;
                var distance = Vector3.Distance(cloudTest, clouds[i]);
                if (distance < treshold) {
                    var cloudJ = clouds[i];
                    // The merged radius keeps the total circle area: √(r1² + r2²). Radii of 0.3
                    // and 0.4 give 0.5, which is under the default maxSize of 0.8, so they merge.
                    // Radii of 0.6 and 0.6 give about 0.85, so they stay apart.
                    var newSize = Mathf.Sqrt((Mathf.PI * cloudTest.w * cloudTest.w + Mathf.PI * clouds[i].w * clouds[i].w) / Mathf.PI);
                    if (newSize < maxSize) {
                        // Vector3.Lerp clamps t to 0–1, and the overlap threshold is never smaller
                        // than cloudJ.w for positive radii. The merged cloud therefore lands on
                        // the tested cloud's centre.
                        cloudJ = Vector3.Lerp(cloudJ, cloudTest, treshold / cloudJ.w);
                        cloudJ.w = newSize;
                        clouds[test] = cloudJ;
                        clouds.RemoveAt(i);
                        Jalvorix.Draw.Circle(cloudJ, Vector3.forward, 1, Colors.Red);
                        test--;
                        return;
                    }
                }
            }
            test--;
        }


        void PushCloud(Vector3 position) {
            for (int i = 0; i < clouds.Count; i++) {
                var distance = Vector3.Distance(position, clouds[i]);
                float treshold = clouds[i].w;
                if (distance < treshold) {
                    var cloud = clouds[i];
                    var radius = cloud.w;
                    // Only the first cloud that covers the position moves. It moves outward along
                    // the line from the sensor, at a speed equal to its overlap depth per second.
                    // Radius 0.5 at distance 0.2 moves it 0.3 units per second. The w part is
                    // restored afterwards.
                    var push = (Vector4)((Vector3)clouds[i] - position).normalized * (treshold - distance);
                    cloud += push * Time.deltaTime;
                    cloud.w = radius;
                    clouds[i] = cloud;
                    break;
                }
            }
        }

        void SpawnCloud(Vector3 position) {
            for (int i = 0; i < clouds.Count; i++) {
                var distance = Vector3.Distance(position, clouds[i]);
                float treshold = clouds[i].w;
                if (distance < treshold) {
                    var cloud = clouds[i];
                    // A covering cloud grows toward maxSize and drifts toward the sensor by a
                    // deltaTime fraction each frame.
                    var w = Mathf.Lerp(cloud.w, maxSize, Time.deltaTime);
                    cloud = Vector3.Lerp(cloud, position, Time.deltaTime);
                    cloud.w = w;
                    clouds[i] = cloud;
                    Jalvorix.Draw.Circle(clouds[i], Vector3.forward, 0.1f, Colors.Green);
                    return;
                }
            }
            // When no cloud covers the sensor, a new cloud starts at a quarter of maxSize (0.2 by
            // default). The list never grows past 700 clouds.
            if (clouds.Count < 700) clouds.Add(new Vector4(position.x, position.y, position.z, maxSize/4.0f));
        }

        void AgeClouds() {
            // The loop runs backwards so that RemoveAt does not skip the element after a removed
            // one.
            for (int i = clouds.Count - 1; i >= 0; i--) {
                Vector4 cloud = clouds[i];
                // Radii shrink by AgeSpeed units per second. A fresh 0.2 cloud at the default 0.1
                // lasts about two seconds.
                cloud.w -= Time.deltaTime * AgeSpeed;
                clouds[i] = cloud;
                if (cloud.w <= 0)
                    clouds.RemoveAt(i);
            }
        }





        void DrawClouds() {
            var m = new Matrix4x4();
            for (int i = 0; i < clouds.Count; i++) {
                Jalvorix.Draw.Circle(clouds[i], Vector3.forward, clouds[i].w, Colors.Yellow);
                // Every cloud gets an outline circle, but the mesh is drawn only above radius 0.1.
                // The mesh is scaled to the diameter, 2 × w.
                if (clouds[i].w > 0.1f) {
                    m.SetTRS(clouds[i], Quaternion.identity, Vector3.one * clouds[i].w * 2);
                    Graphics.DrawMesh(cloud.mesh, m, cloud.material, 0);
                }
            }

        }



        struct MagSensor
        {
            public byte addr;
            public Vector3 offset;
            public Transform bone;
            public HumanBodyBones humanbone;
            /// <summary>
            /// This counts the interfering frames in a row that FrameReceived has seen for this
            /// sensor.
            /// </summary>
            public int magneticCount;

            /// <summary>
            /// A sensor counts as magnetic from its third interfering frame in a row.
            /// </summary>
            public bool magnetic => magneticCount > 2;
            /// <summary>
            /// This converts the bone-local offset to world space, so bone must be set before it is
            /// read.
            /// </summary>
            public Vector3 position => bone.TransformPoint(offset);
        }
    }
}
