/*
 * Asset holding the meshes, shared material, side colors and size factor for the stick skeleton;
 * Ready is true only when all three meshes and the material are assigned.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StickConfig.Asset", menuName = "Studio/Other/StickConfig", order = 10)]
public class StickSkeletonConfiguration : ScriptableObject
{
    public Mesh bone;
    public Mesh knot;
    public Mesh head;
    public Material material;

    public Color LeftColor;
    public Color RightColor;
    public Color CenterColor;

    public float knotBaseSize = 1f;

    public bool Ready
    {
        get
        {
            return bone != null && knot != null && head != null && material != null;
        }
    }
}
