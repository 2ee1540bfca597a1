using Studio.Scripts.Definitions.Performance;
using UnityEngine;

/// <summary>
/// Sets the width of this object's transform to the width of its parent's transform.
/// Geometry must be configured to strech with its parrent 
/// </summary>

[ExecuteInEditMode]
public class FitToParent : MonoBehaviour {


	public float percentWidth = 1f;
 	RectTransform trans;

	void Start () {

		// Defines how the width follows the parent; percentWidth is not applied in Update.
		trans = this.GetComponentPerformance<RectTransform>();
	}

	void Update () {

		// Runs every frame, also in edit mode, so the width follows the parent's rect as it
		// changes; the height is kept.
		trans.sizeDelta = new Vector2( trans.parent.GetComponentPerformance<RectTransform>().rect.width , trans.sizeDelta.y);

	}
}
