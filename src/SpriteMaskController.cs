using UnityEngine;
using UnityEngine.Sprites;

[ExecuteInEditMode]
public class SpriteMaskController : MonoBehaviour {
	// SpriteRenderer component
	private SpriteRenderer m_spriteRenderer;
	// UV values of the sprite
	private Vector4 m_uvs;

	void OnEnable()
	{
		// Get the SpriteRenderer component
		m_spriteRenderer = GetComponent<SpriteRenderer>();
		// Returns the solid area UVs of the given sprite.
		m_uvs = DataUtility.GetInnerUV(m_spriteRenderer.sprite);
		// Pass the UVs to the shader. 
		MaterialPropertyBlock block = new MaterialPropertyBlock();
		m_spriteRenderer.GetPropertyBlock(block);
		block.SetVector("_CustomUVS", m_uvs);
		m_spriteRenderer.SetPropertyBlock(block);
	}
}
