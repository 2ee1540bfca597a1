/*
 * Each Update draws one mesh per suit sensor to the given camera. Each mesh is rotated by the
 * sensor's orientation with an Inspector Euler offset applied on top, scaled by scale, and laid
 * out in a row along x so the sensors can be inspected side by side.
 */
using UnityEngine;
using Jalvorix.Smartsuit;
using Jalvorix.Structs;

public class SensorGridInspectionLinked : SmartsuitLinked<Smartsuit>
{
    public float scale = 20;
    public Vector3 _world;
    public meshGroup _sensor;
    public Camera camera;

    void Update()
    {
        Quaternion world = Quaternion.Euler(_world);
        for (int i = 0; i < currentState.sensors.Length; i++)
        {
            Vector3 sensorPosition = currentState.sensors[i].UnityPosition;
            // The row is centred on the origin. With 4 sensors, index 0 sits at x = -2 and index 3
            // at x = 1.
            Vector3 sensorOffset = Vector3.left * (currentState.sensors.Length / 2f - i);
            Quaternion sensorRotation = currentState.sensors[i].UnityQuaternion;
            Matrix4x4 matrix = Matrix4x4.TRS(sensorOffset, world * sensorRotation, Vector3.one * scale);
            // The mesh is drawn on layer 0 for one frame only, which is why this runs every
            // Update.
            Graphics.DrawMesh(_sensor.mesh, matrix, _sensor.material, 0, camera);
        }
    }
}
