namespace Jalvorix.Smartsuit.Studio.C3DExporting
{
    /// <summary>
    /// One marker position as C3D stores it (millimetres, z up).
    /// </summary>
    public struct Vector3C3D
    {
        public float x;
        public float y;
        public float z;

        public Vector3C3D(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
