/*
 * Shows the input field's Image only while the field has focus, switching its alpha between 1 and
 * 0 each frame and keeping its RGB.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;


public class InputLine : MonoBehaviour {
	public GameObject line;
	public InputField field;
	public Image img;

	// Use this for initialization
	void Start () {
		
		field = this.GetComponentInChildrenPerformance<InputField>();
		// Requires a direct child named line; without one, the gameObject access throws in Start.
		line = transform.Find("line").gameObject;
		img = field.GetComponentPerformance<Image>();
	}

	void Update(){

		if(field.isFocused)
		{
            img.color = new Color(img.color.r, img.color.g, img.color.b, 1);
        }
        else 
        {
            img.color = new Color(img.color.r, img.color.g, img.color.b,0);
        }


	}
}
