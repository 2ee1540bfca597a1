/*
 * Sets the renderer's texture tiling and offset from the object's world scale through a property
 * block. The work runs during rendering only when the transform has changed, and the change flag
 * is cleared afterward.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WorldTileMaterialFromScale : MonoBehaviour
{
    public Renderer _renderer;

    public Vector2 scale = Vector2.one;

    public Vector4 st;

    public Vector2 pivot;

    public bool useOnlyYScale;

    private void Start()
    {
        _renderer = GetComponent<Renderer>();
    }

    [ContextMenu("try")]
    private void OnRenderObject()
    {
        if (transform.hasChanged)
        {
            var materialPropertyBlock = new MaterialPropertyBlock();
            _renderer.GetPropertyBlock(materialPropertyBlock);
            var lossyScale = transform.lossyScale;
            if (useOnlyYScale)
            {
                st.x = scale.x;
                // In Y-only mode the x tiling stays fixed at scale.x.
                st.y = lossyScale.y * scale.y;
            }
            else
            {
                // Otherwise each tiling is that axis's scale times the z scale, so lossy (2,3,4)
                // with a scale of one gives (8,12).
                st.x = lossyScale.x / 1f * lossyScale.z * scale.x;
                st.y = lossyScale.y / 1f * lossyScale.z * scale.y;
            }

            // The UV at pivot always samples texture coordinate 0 (pivot 0.5 with tiling 8 gives
            // offset -4), so the pattern grows from that point.
            st.z = -st.x * pivot.x;
            st.w = -st.y * pivot.y;
            materialPropertyBlock.SetVector("_MainTex_ST", st);
            _renderer.SetPropertyBlock(materialPropertyBlock);
            // Clearing the flag skips rebuilding until the transform changes again. Other scripts
            // reading hasChanged also see it cleared.
            transform.hasChanged = false;
        }
    }
}
