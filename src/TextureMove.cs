using UnityEngine;
/// <summary>
/// This script is directly plugged in to a highlighting shader. It enables movement in alignment with a plane that is taking up the entire radius and its texture moves with the position of the controllerTransform
/// </summary>
[ExecuteInEditMode]
public class TextureMove : MonoBehaviour
{
	[Tooltip("The size of the texture in the scene. Has to be set manually at the moment.")]
    public Vector2 textureSizeInWorldSpace = new Vector2(480, 300);
    [Tooltip("This transform's position is used for changing the offset")]
	public Transform controllerTransform;
	[Tooltip("Location of the feature that will be on the point on the plane closest to the controllerTransform. Give in fraction of size of texture")]
	public Vector2 featureOffset;
	[Tooltip("The names of the textures that will be moved by the script")]
	public string[] maps;
	[Tooltip("If the texture is moving the wrong (opposite) direction on the x-axis, set this to true")]
	public bool xOffsetInvert;
	[Tooltip("If the texture is moving the wrong (opposite) direction on the y-axis, set this to true")]
	public bool yOffsetInvert;

	Renderer rend;
	Transform tr;

	// Start is called before the first frame update
	void Start()
	{
		rend = GetComponent<Renderer>();
		tr = GetComponent<Transform>();
	}

	// Update is called once per frame
	void Update()
	{
		// This projects the controller onto the plane through tr.position with normal tr.forward
		// by removing the forward part of its offset.
		Vector3 pointOnPlane = controllerTransform.position - Vector3.Dot((controllerTransform.position - tr.position), tr.forward) * tr.forward;
		Vector3 pointLocal = tr.InverseTransformPoint(pointOnPlane);//gives point in plane space

		for (int i = 0; i < maps.Length; i++)
		{
			Vector2 texScale = rend.sharedMaterial.GetTextureScale(maps[i]);
			// This gives plane-local units per texture repeat. For example, width 480 at scale 2
			// gives 240, so moving 240 units shifts the offset by 1. A zero scale makes the ratio
			// infinite and the offset zero.
			float xRatio = textureSizeInWorldSpace.x / texScale.x;
			float yRatio = textureSizeInWorldSpace.y / texScale.y;

			// Local coordinates include the transform's scale, so textureSizeInWorldSpace must be
			// given in those units.
			float xOffset = pointLocal.x / xRatio;
			float yOffset = pointLocal.y / yRatio;

			// Inverting negates the sum, so featureOffset is flipped along with the controller
			// offset.
			if (yOffsetInvert)
			{
				if (xOffsetInvert)
				{
					// Multiplying by -1 negates both components.
					rend.sharedMaterial.SetTextureOffset(maps[i], new Vector2(xOffset + featureOffset.x, yOffset + featureOffset.y) * -1);
				}
				else
				{
					rend.sharedMaterial.SetTextureOffset(maps[i], new Vector2(xOffset + featureOffset.x, (yOffset + featureOffset.y) * -1));
				}
			}
			else
			{
				if (xOffsetInvert)
				{
					rend.sharedMaterial.SetTextureOffset(maps[i], new Vector2((xOffset + featureOffset.x) * -1, (yOffset + featureOffset.y)));
				}
				else
				{
					rend.sharedMaterial.SetTextureOffset(maps[i], new Vector2(xOffset + featureOffset.x, yOffset + featureOffset.y));
				}
			}
		}
	}
}
