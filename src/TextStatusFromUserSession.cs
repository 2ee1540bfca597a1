/*
 * Shows "Authenticated" while the session has a non-empty access token. Otherwise the text is
 * empty, including when there is no session value.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Runtime.Common.Variables.Variables;

[RequireComponent(typeof(Text))]
public class TextStatusFromUserSession : MonoBehaviour
{
	public UserSessionVariable session;


	private Text txt;

	void Start()
	{
		txt = this.GetComponentPerformance<Text>();
	}

	void Update()
	{
		if (!string.IsNullOrEmpty(session.Value?.accessToken))
		{
			txt.text = "Authenticated";
		}
		else
		{
			txt.text = "";
		}
		
	}

}
