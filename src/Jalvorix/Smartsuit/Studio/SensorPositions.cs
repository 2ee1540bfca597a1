/*
 * Visualises the linked actor's sensors every frame with immediate-mode Graphics.DrawMesh calls.
 * For each sensor it draws a sensor mesh at the point given by its magnetometer vector, a bone
 * mesh along its orientation and an arrow along its gyro vector, all converted from NED to Unity
 * axes. Sensors flagged for magnetic interference, or whose address byte is A0 to A3, get their
 * arrow in a second material and are left out of the average; the remaining arrows are averaged
 * into one extra arrow. OnGUI labels the same points on screen through Camera.main with the
 * address byte and the arrow's squared length.
 */
using System;
using UnityEngine;
using Jalvorix.Structs;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Extra;

namespace Jalvorix.Smartsuit.Studio {

    public class SensorPositions : SmartsuitLinked<SmartsuitStudioActor> {

        /// <summary>
        /// Fallback bone length for sensor indices that boneLength does not handle.
        /// </summary>
        public float size = 0.4f;
        public bool showbone = true;
        public bool showimu = true;
        public bool showArrow = true;

        public meshGroup sensor;
        public meshGroup bone;
        public meshGroup arrow;

        void LateUpdate() {
            // The whole pass is skipped while the sensor mesh group isn't ready, even if the bone
            // and arrow meshes are.
            if (sensor.Ready == false) {
                return;
            }

            Vector3 mag = Vector3.zero;
            Vector3 acc = Vector3.zero;
            int count = 0;

            for (int s = 0; s < currentState.Size; s++) {
                // p is the magnetometer vector in Unity axes and is used as the sensor's drawn
                // position; acc sums these points to give the averaged arrow's origin.
                Vector3 p = ReferenceSpace.NED2Unity(currentState.sensors[s].magnetometer);
                acc += p;
                Quaternion r = currentState.sensors[s].UnityQuaternion;

                if (sensor.Ready && showimu) {
                    Graphics.DrawMesh(sensor.mesh, p, r, sensor.material, 0);
                }

                if (bone.Ready && showbone) {
                    // The bone mesh is pushed out along the sensor's local up by its length,
                    // rotated 90° about X, and scaled uniformly by that same length.
                    Vector3 offset = (r * Vector3.up) * boneLength(s);
                    Matrix4x4 m = Matrix4x4.TRS(
                        p + offset, r * Quaternion.Euler(90, 0, 0), new Vector3(1, 1, 1) * boneLength(s)
                        );

                    Graphics.DrawMesh(bone.mesh, m, bone.material, 0);
                }

                if (arrow.Ready && showArrow) {
                    // The arrow points along the gyro vector, and its Z scale is the squared gyro
                    // magnitude, so a gyro vector of length 2 gives a Z scale of 4.
                    Quaternion r2 = Quaternion.LookRotation(ReferenceSpace.NED2Unity(currentState.sensors[s].gyro));

                    Matrix4x4 m = Matrix4x4.TRS(
                        p,
                        r2,
                        new Vector3(1, 1, currentState.sensors[s].gyro.sqrMagnitude)
                    );

                    byte command = currentState.sensors[s].command;
                    byte addr = currentState.sensors[s].addr;

                    //sample 1    0x41         0x10            0xA0
                    //sample 2    0x41         0x10            0xA2
                    //subsample 0 0x40 (GYROX) 0x11 (GYROTEMP) 0xA0 
                    //subsample 1 0x42 (GYROY) 0x0B           0xA0
                    //subsample 2 0x43 (GYROZ) 0x0B           0xA0 
                    //subsample 0 0x44 (GYROX) 0x0B           0xA2 
                    //subsample 1 0x45 (GYROY) 0x0B           0xA2
                    //subsample 2 0x46 (GYROZ) 0x0B           0xA2

                    string commandName = BitConverter.ToString(new byte[] { command });
                    // BitConverter.ToString on one byte gives two uppercase hex digits, so address
                    // 0xA1 becomes "A1" for the comparison below.
                    string addrName = BitConverter.ToString(new byte[] { addr });
                    if (currentState.sensors[s].MagneticInterference ||
                        ("A0" == addrName ||
                        "A1" == addrName ||
                        "A2" == addrName ||
                        "A3" == addrName)) {
                        // Material 2 is red
                        Graphics.DrawMesh(arrow.mesh, m, arrow.material2, 0);
                    } else {
                        // Only arrows drawn in the normal material add their gyro vector to mag
                        // and increase count.
                        mag += ReferenceSpace.NED2Unity(currentState.sensors[s].gyro);
                        Graphics.DrawMesh(arrow.mesh, m, arrow.material, 0);
                        count++;
                    }
                }
            }

            if (showArrow) {
                // acc is averaged over all sensors but mag only over the counted ones. The summary
                // arrow is then drawn at acc, pointing along mag, with a Z scale equal to mag's
                // squared length.
                acc /= (float)currentState.Size;
                mag /= (float)count;

                Quaternion r3 = Quaternion.LookRotation(mag);

                Matrix4x4 m2 = Matrix4x4.TRS(
                    acc,
                    r3,
                    new Vector3(1, 1, mag.sqrMagnitude)
                );
                Graphics.DrawMesh(arrow.mesh, m2, arrow.material3, 0);
            }

        }

        void OnGUI() {
            GUI.color = Color.green;
            Vector3 mag = Vector3.zero;
            Vector3 acc = Vector3.zero;
            int count = 0;

            for (int s = 0; s < currentState.Size; s++) {
                // World points are projected with Camera.main, and y is flipped because GUI
                // coordinates grow downward while screen coordinates grow upward.
                Vector3 p = Camera.main.WorldToScreenPoint(ReferenceSpace.NED2Unity(currentState.sensors[s].magnetometer));
                p.y = Screen.height - p.y;

                byte addr = currentState.sensors[s].addr;

                string addrName = BitConverter.ToString(new byte[] { addr });

                // A 20×20 label centred on the point shows the address byte in hex.
                GUI.Label(new Rect(p.x - 10, p.y - 10, 20, 20), addrName);

                if (arrow.Ready && showArrow) {
                    acc += ReferenceSpace.NED2Unity(currentState.sensors[s].magnetometer);
                    // p2 marks the arrow tip, which is the magnetometer point plus the gyro
                    // vector; the squared length is printed there to two decimals.
                    Vector3 p2 = Camera.main.WorldToScreenPoint(ReferenceSpace.NED2Unity(currentState.sensors[s].magnetometer) + ReferenceSpace.NED2Unity(currentState.sensors[s].gyro));
                    p2.y = Screen.height - p2.y;
                    if (currentState.sensors[s].MagneticInterference ||
                        ("A0" == addrName ||
                        "A1" == addrName ||
                        "A2" == addrName ||
                        "A3" == addrName)) {
                        GUI.Label(new Rect(p2.x - 10, p2.y - 10, 200, 20), ReferenceSpace.NED2Unity(currentState.sensors[s].gyro).sqrMagnitude.ToString("0.00"));
                    } else {
                        mag += ReferenceSpace.NED2Unity(currentState.sensors[s].gyro);
                        GUI.Label(new Rect(p2.x - 10, p2.y - 10, 200, 20), ReferenceSpace.NED2Unity(currentState.sensors[s].gyro).sqrMagnitude.ToString("0.00"));
                        count++;
                    }
                }
            }

            if (showArrow) {
                acc /= (float)currentState.Size;
                mag /= (float)count;

                Vector3 final = acc + mag;
                GUI.Label(new Rect(final.x - 10, final.y - 10, 200, 20), mag.sqrMagnitude.ToString("0.00"));
            }

        }

        /// <summary>
        /// Returns the bone length for a sensor index: a fixed 0.1 for index 0 and 0.4 for 1 and
        /// 16; the distance to the previous sensor's position for 2, 3, 6 to 8, 12 to 14, 17 and
        /// 18; and size for every other index. The distance cases read index - 1 and index, so the
        /// sensor array must hold at least index + 1 entries.
        /// </summary>
        float boneLength(int index) {
            switch (index) {
                case 0: return 0.1f;
                case 1:
                case 16:    // left collar
                    return 0.4f;

                case 2: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);
                case 3: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);

                case 6: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);
                case 7: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);
                case 8: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);

                case 12: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);
                case 13: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);
                case 14: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);
                case 17: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);
                case 18: return Vector3.Distance(currentState.sensors[index].UnityPosition, currentState.sensors[index - 1].UnityPosition);
                default: return size;
            }
        }
    }
}
