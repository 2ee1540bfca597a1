using UnityEngine;

/// <summary>
/// Poses an actor's hands by name ("Golf", "Polo", "Straight" ...) and gives the anchors props
/// are held at.
/// </summary>
public interface IHandActivator
{
    Transform GetLeftAnchor();
    Transform GetRightAnchor();
    void SetLeftHandPose(string pose, float blend = 1);
    void SetRightHandPose(string pose, float blend = 1);
}
