using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

[System.Serializable]
public class Landscape {
    public string name;
    public Sprite icon;
    public GameObject landscape;
    public bool defaultscape;
}

public class LandscapeManager : StudioBehavior
{

    public static LandscapeManager I;
    public List<Landscape> landscapes = new List<Landscape>();
    public Landscape selectedLandscape;

    private void Awake() {
        I = this;
    }
    void Start() {
        base.Start();
        // Every default entry is selected in turn, so if several are marked default, the last one
        // wins.
        foreach (var lscape in landscapes) {
            if (lscape.defaultscape) {
                SelectLandscape(lscape);
            }
        }
    }
    public void SelectLandscape(Landscape landscape) {
        foreach (var lscape in landscapes) {
            // Compares references. A landscape not in the list deactivates every listed one and
            // leaves selectedLandscape unchanged.
            lscape.landscape.SetActive(lscape == landscape);

            if (lscape == landscape) {
                selectedLandscape = lscape;
            }
        }
    }
    public void SelectLandscape(int index) {
        // With 3 entries, -2 clamps to 0 and 10 clamps to 2. With an empty list, the upper bound
        // is -1, so indexing still throws.
        SelectLandscape(landscapes[Mathf.Clamp(index, 0, landscapes.Count -1)]);

    }
    public void AddLandscape(Landscape landscape) {
        Debug.Log("Adding " + landscape.name + " to list of Landscapes");
        landscapes.Add(landscape);
        // An added default landscape becomes the selected one; others start hidden.
        if (landscape.defaultscape) {
            SelectLandscape(landscape);
        } else {
            landscape.landscape.SetActive(false);
        }
    }
}
