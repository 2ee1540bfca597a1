/*
 * Serves as the base for camera image effects: Start disables the component when image effects or
 * the shader are unsupported, and the material property builds one hidden material from the
 * shader, which is destroyed on disable.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("")]
public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;
    private Material m_Material;

    protected virtual void Start()
    {
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        if (!shader || !shader.isSupported)
            enabled = false;
    }

    protected Material material
    {
        get
        {
            // The material is made on first access, so shader must already be assigned when a
            // subclass reads it.
            if (m_Material == null)
            {
                m_Material = new Material(shader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }

            return m_Material;
        }
    }

    protected virtual void OnDisable()
    {
        // Unity treats a destroyed object as null, so a later access builds a fresh material.
        if (m_Material) DestroyImmediate(m_Material);
    }
}
