/*
 * Writes the UIntVariable's value as text every LateUpdate, in edit mode too.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Text))]
public class TextFromUint : MonoBehaviour
{
	public UIntVariable variable;

	private Text txt;
    void Start()
	{
		txt = this.GetComponentPerformance<Text>();
	}

	void LateUpdate()
	{
		txt.text = variable.Value.ToString();
	}
}
