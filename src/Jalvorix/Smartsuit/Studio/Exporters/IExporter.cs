/*
 * Export format identifiers and the contract every exporter implements: adding frame keys, T-pose
 * keys, face blend keys and skinned meshes, plus Clone, Export to a full name and Dispose.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters {
public enum ExporterType {
    HumanoidFBX,
    HumanoidBVH,
    HumanoidCSV,
    HumanoidC3D,
    HumanoidRAW,
    HumanoidML = 10,
    HumanoidPoseML = 11,
    GeneralFBX = 100,
    GeneralBVH = 101,
    GeneralCSV = 102,
    GeneralC3D = 103,
    /// <summary>
    /// The remaining members are aliases that share earlier values. For example, BVH equals
    /// HumanoidBVH (1) and PosePredictorInput equals HumanoidPoseML (11), so they compare equal.
    /// </summary>
    BVH = HumanoidBVH,
    BVH_OBJECT = GeneralBVH,
    C3D = HumanoidC3D,
    CSV = HumanoidCSV,
    CSVObject = GeneralCSV,
    RawCSV = HumanoidRAW,
    PosePredictorInput = HumanoidPoseML
}

public interface IExporter {
    ExporterType Target { get; }

    void AddKeys(float time, int frame);
    void AddKeysTPose(float time = 0);
    void Clone();
    void Export(string fullExportName);
    void Dispose();
    void CreateFace(string name, bool createParent);
    void AddBlendKeys(string nodeName, string blendName, float time, float value);
    void AddSkinnedMesh(string nodeName, SkinnedMeshRenderer skinnedMesh);
}
}
