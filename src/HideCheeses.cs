using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class HideCheeses : MonoBehaviour
{
    private Renderer[] allRenderers;
    private bool visibility;

    // Start is called before the first frame update
    void Start()
    {
        allRenderers = this.GetComponentsInChildrenPerformance<Renderer>();
        // All child renderers start hidden; F3 flips them, so the first press shows them.
        Setvisibility(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F3))
        {
            Setvisibility(!visibility);
        }
    }

    private void Setvisibility(bool newVisibility)
    {
        visibility = newVisibility;
        foreach (Renderer r in allRenderers)
        {
            r.enabled = visibility;
        }
    }
}
