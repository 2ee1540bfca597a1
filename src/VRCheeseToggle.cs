/*
 * Collects every Renderer under this object at start and applies cheeseEnabled to all of them.
 * Each press of the VrCheese input button flips the flag and every renderer with it.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class VRCheeseToggle : MonoBehaviour
{
    public bool cheeseEnabled = true;
    private Renderer[] allCheese;

    void Start()
    {
        allCheese = this.transform.GetComponentsInChildrenPerformance<Renderer>();
        foreach (Renderer r in allCheese)
            r.enabled = cheeseEnabled;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("VrCheese"))
        {
            cheeseEnabled = !cheeseEnabled; 
            foreach (Renderer r in allCheese)
                r.enabled = cheeseEnabled;
        }
    }
}
