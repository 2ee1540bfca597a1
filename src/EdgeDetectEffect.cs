/*
 * Runs an edge-detection shader over the camera image.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Edge Detection (Color)")]
public class EdgeDetectEffect : ImageEffectBase 
{
	public float threshold = 0.2f;

	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// The threshold is passed squared, so 0.2 becomes 0.04.
		material.SetFloat("_Treshold", threshold * threshold);
		Graphics.Blit (source, destination, material);
	}
}
