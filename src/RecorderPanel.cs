/*
 * Toggles recording playback with the space bar and exposes the most recently woken instance as
 * the static I.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

public class RecorderPanel : MonoBehaviour {
	public static RecorderPanel I;

	void Awake(){
		I = this;
	}


	[SerializeField]
	private Jalvorix.Smartsuit.Studio.DataSourceActors playbackActors;
	void Update () {


		if (!Jalvorix.KeyState.KeyEdit)
		{
			// Space plays or pauses only when a recording is loaded, no project panel is active,
			// the USB panel is hidden, no clone is in progress and no playback actor is
			// processing. None of this runs while KeyState.KeyEdit is true.
			if (Input.GetKeyDown(KeyCode.Space) && 
                RawPlayback.currentRecording != null &&
				ProjectView.I.ActivePanel == null &&
				!UsbInterfacePanel.IsVisible() &&
                !CloneExportOptions._Cloning &&
                (!playbackActors.AreActorsCurrentlyProcessing())	)
			{
				if (RawPlayback.PlayingS)
					RawPlayback.PauseS();
				else
					RawPlayback.PlayS();
			}
		}
	}
}
