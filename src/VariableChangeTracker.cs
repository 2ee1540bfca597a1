/*
 * Subscribes to a BoolVariable's OnChange in Start and logs its name and value on each change.
 */
using UnityEngine;

public class VariableChangeTracker : MonoBehaviour
{
	public BoolVariable track;
	void Start()
	{
		track.OnChange.AddListener(OnChange);
	}

	private void OnChange(bool val)
	{
		Debug.Log($"{track.name} changed to {track.Value}");
	}
}
