using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scales a RectTransform to follow the aspect ratio of a RenderTexture
/// </summary>

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(RawImage))]
public class MaintainAspectRatio : MonoBehaviour
{
	RenderTexture txt;
	RectTransform rectTrans;

	/// Defines which dimension of the rect is scaled to match the texture's aspect ratio
	public bool widthControlsHeight = false;      // when true, the X dim is scaled by the texture's height-to-width ratio
	public bool heightControlsWidth = false;      // otherwise the Y dim is scaled by the texture's width-to-height ratio

	/// <summary>
	/// Ratios of texture and rect; a 1920x1080 texture gives HeightToWidth 0.5625 and WidthToHeight
	/// about 1.78.
	/// </summary>
	float HeightToWidth { get { return txt.height * 1f / txt.width ; } }
	float CurrentHeightToWidth { get { return rectTrans.rect.height * 1f / rectTrans.rect.width; } }
	float WidthToHeight { get { return txt.width * 1f / txt.height; } }
	float CurrentWidthToHeight { get { return rectTrans.rect.width * 1f / rectTrans.rect.height; } }

	void Start()
	{
		txt = this.GetComponentPerformance<RawImage>().texture as RenderTexture;
		rectTrans = this.GetComponentPerformance<RectTransform>();
	}
	
	/// <summary>
	/// Runs in LateUpdate so the layout changes made during Update are applied before the rect is
	/// resized.
	/// </summary>
	void LateUpdate()
	{
		float scaleFactorX = 1.0f;      // won't modify the X scale
		float scaleFactorY = 1.0f;      // won't modify the Y scale
		
		// if widthControlsHeight is true, only the X scale is adjusted
		if (widthControlsHeight)
		{
			// The factor equals 1 when the rect already matches the texture ratio, so the size
			// stays put once it converges.
			scaleFactorX = CurrentHeightToWidth / HeightToWidth;
		}		
		// otherwise only the Y scale is adjusted
		else
		{
			// For example, a 200x100 rect with a 1920x1080 texture gives 2 / 1.78 = 1.125, so the
			// height becomes 112.5.
			scaleFactorY = CurrentWidthToHeight / WidthToHeight;
		}

		var sizeDelta = rectTrans.sizeDelta;
		rectTrans.sizeDelta = new Vector2(sizeDelta.x * scaleFactorX, sizeDelta.y * scaleFactorY);
	}
}
