using System.Security.Cryptography;
using NorreNix;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPanel : StudioPanel
{

	public Button apply;
	public Button close;
	public Button cancel;

	/// <summary>
	/// Make sure to call base.ApplyButtonPressed() at the end
	/// </summary>
	public virtual void ApplyButtonPressed()
	{
	}

	/// <summary>
	/// Make sure to call base.CloseButtonPressed() at the end
	/// </summary>
	public virtual void CloseButtonPressed()
	{
	}

	/// <summary>
	/// Make sure to call base.CancelButtonPressed() at the end
	/// </summary>
	public virtual void CancelButtonPressed()
	{
	}

	/// <summary>
	/// Closes, but uses cancel.
	/// </summary>
	public override void HidePanel()
	{
		// Base hides first, then the cancel path runs, so closing always counts as a cancel.
		base.HidePanel();
		CancelButtonPressed();
	}
}
