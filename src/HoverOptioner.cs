/*
 * Activates every object in visibleObjects, then deactivates every object in invisibleObjects, so
 * an object listed in both ends up inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class HoverOptioner : MonoBehaviour
{
   public  List<GameObject> visibleObjects;
    public  List<GameObject> invisibleObjects;

    public void Execute() {
        foreach (var o in visibleObjects) {
            o.SetActive(true);
        }
        foreach (var o in invisibleObjects) {
            o.SetActive(false);
        }
    }
}
