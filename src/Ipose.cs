using UnityEngine;

/// <summary>
/// A pose blended onto a skeleton in order.
/// </summary>
public interface Ipose
{
    float blendPose { get; set; }
    int orderPose { get; set; }
    void applyPose(ref Transform[] transforms);
}
