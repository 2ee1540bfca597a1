using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    /// <summary>
    /// Sits on a bone of an exported skeleton and gives the bone's joint angles for the CSV
    /// export: its rotation relative to its parent as Euler angles in Z, X, Y order (Unity's
    /// order), each in -180..180 degrees.
    /// </summary>
    public class CoordinateSystems : MonoBehaviour
    {
        public Vector3 GetRotation()
        {
            Vector3 euler = transform.localRotation.eulerAngles;
            return new Vector3(Signed(euler.x), Signed(euler.y), Signed(euler.z));
        }

        private static float Signed(float degrees)
        {
            return Mathf.Repeat(degrees + 180, 360) - 180;
        }
    }
}
