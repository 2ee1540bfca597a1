using UnityEngine;

/// <summary>
/// Expand arrow: points down when expanded and right when collapsed.
/// </summary>
public class spinnerhelper : MonoBehaviour
{
    public float expandedAngle = 0f;
    public float collapsedAngle = 90f;

    public void Set(bool expanded)
    {
        transform.localRotation = Quaternion.Euler(0, 0, expanded ? expandedAngle : collapsedAngle);
    }
}
