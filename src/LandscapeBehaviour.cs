/*
 * Registers its landscape with LandscapeManager.I at Start. If no manager exists yet, it logs a
 * warning and the landscape is never registered.
 */
using UnityEngine;

public class LandscapeBehaviour : MonoBehaviour
{
    public Landscape landscape;
    void Start()
    {
        if(LandscapeManager.I == null) {
            Debug.LogWarning("LandscapeManager is missing from scene, maybe we load too soon?");
            return;
        }
        LandscapeManager.I.AddLandscape(landscape);
    }
}
