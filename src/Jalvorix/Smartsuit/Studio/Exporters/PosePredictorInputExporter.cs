/*
 * Builds a CSV of pose-estimator input. Init creates a PoseEstimatorInputGenerator for the rig's
 * actor, Clone writes its header into the buffer, and AddKeys appends a row on even frames. Export
 * then writes the buffer to the given name plus ".csv". The rig must be a Personality, since the
 * as-cast gives null otherwise and reading Actor then throws.
 */
using System.IO;
using System.Text;
using Jalvorix.Smartsuit.Studio.Exporters.ML.Generators;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public class PosePredictorInputExporter : IHumanoidExporter
    {
        private SkeletonRig skeletonRig;
        private readonly StringBuilder buffer = new StringBuilder();

        private PoseEstimatorInputGenerator inputGenerator;

        public ExporterType Target => ExporterType.PosePredictorInput;

        public void CreateFace(string name, bool createParent)
        {
        }

        public void AddBlendKeys(string nodeName, string blendName, float time, float value)
        {
        }

        public void Init(SkeletonRig skeletonRig, bool useRoot, float fps)
        {
            this.skeletonRig = skeletonRig;
            inputGenerator = new PoseEstimatorInputGenerator((skeletonRig as Personality).Actor);
        }

        public void AddKeys(float time, int frame)
        {
            // Odd frames are dropped, so frames 0 to 5 produce rows only at 0, 2 and 4, which
            // halves the row rate.
            if (frame % 2 == 1) return;
            inputGenerator.AppendFrameString(time, buffer);
        }

        public void AddKeysTPose(float time)
        {
        }

        public void AddSkinnedMesh(string fbxNode, SkinnedMeshRenderer skinnedMesh)
        {
        }

        public void Clone()
        {
            inputGenerator.AppendHeaderString(buffer);
        }

        public void Dispose()
        {
            buffer.Clear();
        }

        public void Export(string fullExportName)
        {
            File.WriteAllText(fullExportName + ".csv", buffer.ToString());
        }
    }
}
