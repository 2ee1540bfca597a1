/*
 * Each frame writes textOnTrue or textOnFalse, chosen by the BoolReference, to a legacy Text
 * and/or a TextMeshProUGUI on this object. If neither component is present, Start disables the
 * component.
 */
using Studio.Scripts.Definitions.Performance;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextFromBool : MonoBehaviour
{
	public BoolReference reference;

	public string textOnTrue;

	public string textOnFalse;

	private Text txt;
	private TextMeshProUGUI textUGUI;
	
	void Start()
	{
		txt = this.GetComponentPerformance<Text>();
		
		textUGUI = this.GetComponentPerformance<TextMeshProUGUI>();

		if (txt == null && textUGUI == null)
		{
			enabled = false;
			return;
		}
	}

	void Update()
	{
		var val = reference.Value ? textOnTrue : textOnFalse;
		if (txt != null)
		{
			txt.text = val;
		}

		if (textUGUI != null)
		{
			textUGUI.text = val;
		}
	}
}
