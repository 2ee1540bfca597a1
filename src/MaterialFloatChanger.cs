/*
 * Writes each inspector float onto the renderer's shared material every frame, in edit mode too,
 * pairing floatNames[i] with values[i]. Start looks up the renderer once, first on this object and
 * then on its children.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialFloatChanger : MonoBehaviour
{
	public string[] floatNames = new string[] { "_Displacementdepth", "_Normaldepth", "_Normalbackgrounddepth" };
	[Range(0, 10)]
	public float[] values = new float[3];

	Renderer rend;

	// Start is called before the first frame update
	void Start()
	{
		rend = GetComponent<Renderer>();
		if (rend == null)
		{
			rend = GetComponentInChildren<Renderer>();
		}
		setSharedMaterialValues();
	}

	// Update is called once per frame
	void Update()
	{
		setSharedMaterialValues();
	}

	public void setSharedMaterialValues()
	{
		// If the two arrays differ in length, nothing is written and the message is logged again
		// on every call.
		if (floatNames.Length == values.Length)
		{
			for(int i =0; i < floatNames.Length; i++)
			{
				// Every renderer that uses this shared material sees the change.
				rend.sharedMaterial.SetFloat(floatNames[i], values[i]);
			}
		}
		else
		{
			Debug.Log("MaterialValueChanger: The number of elements in sliderNames must be equal to the number of elements in values");
		}
	}
}
