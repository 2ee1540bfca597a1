/*
 * Renders a camera into a RenderTexture sized to a frame rect and shows it on this RawImage. The
 * texture is rebuilt whenever the frame's sizeDelta changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(RawImage))]
public class RawImageRenderTexture : MonoBehaviour
{
	public Camera camera;
	RenderTexture renderTexture;
	RawImage rawImage;
	public RectTransform frame;

	void Start()
	{
		rawImage = this.GetComponentPerformance<RawImage>();
	}

	void LateUpdate()
	{
		if (TextureNeedsUpdate)
		{
			UpdateTexture();
		}
		// An Object converts to bool, so the camera renders only while it has a target texture.
		camera.enabled = camera.targetTexture;
	}

	void UpdateTexture()
	{
		// Detaches the camera before the old texture is released, so it never renders into a
		// released texture.
		camera.targetTexture = null;
		size = FrameSize;
		if (renderTexture != null)
		{
			renderTexture.Release();
		}
		// Sizes are rounded to whole pixels, so a 640.4 x 360.6 frame gives 640 x 361. The texture
		// has a 32-bit depth buffer.
		renderTexture = new RenderTexture(Mathf.RoundToInt(size.x), Mathf.RoundToInt(size.y), 32);
		renderTexture.antiAliasing = 4;
		rawImage.texture = renderTexture;
		camera.targetTexture = renderTexture;
	}


	bool TextureNeedsUpdate
	{
		// Frames whose size vector has a magnitude of 2 or less are ignored.
		get { return FrameSize != size && FrameSize.magnitude > 2; }
	}

	Vector2 FrameSize
	{
		get { return frame.sizeDelta; }
	}

	Vector2 size = Vector2.zero;
}
