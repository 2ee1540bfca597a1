/*
 * ToggleBicycle logs a warning and flips the public translate flag each time it is called.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

public class togglebicycle : MonoBehaviour {

    public bool translate = false;

	public void ToggleBicycle() {
		foreach (SmartsuitStudioActor actor in ActorsManager.I.liveActors) {
        }
        Debug.LogWarning("translate has been removed, fix it another way");
        translate = !translate;
    }
}
