using UnityEngine;
using UnityEngine.UI;
using static BalancedAvatar;

public class LandscapeOption : MonoBehaviour {
    Landscape landscape;
    LandscapeSelector selector;

    public Text text;

    /// <summary>
    /// Called right after Instantiate, before this object's Start reads landscape.
    /// </summary>
    public void Init(Landscape landscape, LandscapeSelector selector) {
        this.landscape = landscape;
        this.selector = selector;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Shows the landscape's name, using the landscape given to Init.
        text.text = landscape.name;   
    }

    /// <summary>
    /// Makes this landscape the manager's selection, then calls ToggleOptions, which closes the
    /// open list.
    /// </summary>
    public void SelectLandscape() {
        LandscapeManager.I.SelectLandscape(this.landscape);
        selector.ToggleOptions();
    }

    
}
