/*
 * Each LateUpdate fills format with the session's email as {0}, and clears the text while no
 * session is set.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Runtime.Common.Variables.Variables;

[RequireComponent(typeof(Text))]
public class TextFromUserEmail : MonoBehaviour
{
	public UserSessionVariable session;

	public string format = "{0}";

	private Text txt;

	void Start()
	{
		txt = this.GetComponentPerformance<Text>();
	}

	void LateUpdate()
	{
		if (session.Value != null)
		{
			txt.text = string.Format(format, session.Value.email);
		}
		else
		{
			txt.text = "";
		}
		
	}

}
