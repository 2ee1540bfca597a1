using System.IO;
using System.Text;
using UnityEngine;
using ValueType = Jalvorix.Smartsuit.Studio.Exporters.ValueType;

namespace Jalvorix.Smartsuit.Studio.Exporters.ML.Generators
{
    /// <summary>
    /// Writes the actor's raw sensor values, one row per exported frame, to a .rawcsv file on
    /// Export.
    /// </summary>
    public class RawCSVExporter : IHumanoidExporter
    {
        private SkeletonRig skeletonRig;
        private readonly StringBuilder buffer = new StringBuilder();

        private Personality personality => (skeletonRig as Personality);

        public ExporterType Target => ExporterType.RawCSV;
        
        public void CreateFace(string name, bool createParent)
        {
           
        }

        public void AddBlendKeys(string nodeName, string blendName, float time, float value)
        {
        }

        public void Init(SkeletonRig skeletonRig, bool useRoot, float fps)
        {
            this.skeletonRig = skeletonRig;
        }

        /// <summary>
        /// Header: the timestamp, then per sensor of the actor's raw frame its quaternion and
        /// acceleration, named by sensor address.
        /// </summary>
        public void Clone()
        {
            buffer.Append("Timestamp");
            MCU[] sensors = personality.Actor.CurrentState.sensors ?? new MCU[0];
            foreach (MCU sensor in sensors)
            {
                foreach (string column in new[] { "qx", "qy", "qz", "qw", "ax", "ay", "az" })
                {
                    buffer.Append(',').Append(sensor.addr).Append('_').Append(column);
                }
            }
            buffer.Append('\n');
        }

        /// <summary>
        /// One row of the actor's raw sensor values, as the suit sent them for this frame.
        /// </summary>
        public void AddKeys(float time, int frame)
        {
            buffer.Append(time);
            MCU[] sensors = personality.Actor.CurrentState.sensors ?? new MCU[0];
            foreach (MCU sensor in sensors)
            {
                Quaternion q = sensor.quaternion;
                Vector3 a = sensor.acceleration;
                buffer.Append(',').Append(q.x).Append(',').Append(q.y).Append(',').Append(q.z).Append(',').Append(q.w);
                buffer.Append(',').Append(a.x).Append(',').Append(a.y).Append(',').Append(a.z);
            }
            buffer.Append('\n');
        }

        public void AddKeysTPose(float time)
        {

        }

        public void AddSkinnedMesh(string fbxNode, SkinnedMeshRenderer skinnedMesh)
        {

        }
        
        public void Dispose()
        {
            // Clearing lets the instance be reused without carrying over old rows.
            buffer.Clear();
        }

        public void Export(string fullExportName)
        {
            File.WriteAllText(fullExportName + ".rawcsv", buffer.ToString());
        }
    }
}
