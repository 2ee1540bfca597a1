/*
 * Plays a short attention effect on a panel through a static instance that is set whenever the
 * component is enabled. The effect is either a colour flash on the panel's frame image or a
 * rotation shake on its GameObject. The most recently enabled instance is the one used, so BuzzMe
 * needs one to exist.
 */
using System.Collections;
using Jalvorix;
using UnityEngine;
using UnityEngine.UI;

public class PanelManager : MonoBehaviour
{
	public bool buzzOrNot = true;
	public BuzzMode mode = BuzzMode.Flash;
	public float effectTime = .2f;
	public Color color = Colors.Red;
	bool effectActive = false;
	public enum BuzzMode { Jazz, Flash }

	public static PanelManager I;

	void OnEnable()
	{
		I = this;
	}

	public static void BuzzMe(StudioPanel panel)
    {
		if (I.buzzOrNot)
		{
			Debug.LogWarning("Implement shared buzz behaviour here");
			switch (I.mode)
			{
				case BuzzMode.Flash:
					// Coroutines are started by name here, so the method name and its Image
					// parameter type must match what is passed.
					I.StartCoroutine("flash", panel.settings.baseFrame);
					break;
				case BuzzMode.Jazz:
					I.StartCoroutine("buzz", panel.gameObject);
					break;
			}
		}
	}

	protected IEnumerator buzz(GameObject go)
	{
		iTween.ShakeRotation(go, iTween.Hash("z", 5, "time", effectTime));
		yield return new WaitForSeconds(effectTime);
		go.transform.rotation = Quaternion.identity;
	}

	protected IEnumerator flash(Image image)
	{
		if (!effectActive && image != null)
		{
			// Guards against overlapping flashes, which would otherwise capture a mid-flash colour
			// as the one to restore.
			effectActive = true;
			var startTime = Time.time;
			Color currentColor = image.color;
			while (startTime + effectTime > Time.time)
			{
				// t runs from 0 to 1 over effectTime, so with 0.2 seconds the colour is halfway
				// back to normal at 0.1 seconds.
				float t = Mathf.InverseLerp(0, effectTime, Time.time - startTime);
				image.color = Color.Lerp(color, currentColor, t);
				yield return null;
			}
			image.color = currentColor;
			effectActive = false;
		}

	}
}
