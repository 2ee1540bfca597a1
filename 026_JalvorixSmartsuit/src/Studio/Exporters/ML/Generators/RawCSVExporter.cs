using System.IO;
using System.Text;
using UnityEngine;
using ValueType = Jalvorix.Smartsuit.Studio.Exporters.ValueType;

namespace Jalvorix.Smartsuit.Studio.Exporters.ML.Generators
{
    /// <summary>
    /// Writes the buffer to a .rawcsv file on Export. No member shown here ever appends to the
    /// buffer.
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
