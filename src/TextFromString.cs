/*
 * Copies a StringReference's value into the Text every frame, in edit mode as well as play mode.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Text))]
public class TextFromString : MonoBehaviour
{
	public StringReference reference;

	private Text txt;

	void Start()
	{
		txt = this.GetComponentPerformance<Text>();
	}

	void Update()
	{
		txt.text = reference.Value;
	}
}
