/*
 * A dropdown-style landscape picker. ToggleOptions fills the option container once with a
 * LandscapeOption for each registered landscape and flips the container's visibility. Update shows
 * the selected landscape's name. LateUpdate closes the list after a left-button release that did
 * not toggle it this frame, waiting until the end of the frame before checking.
 */
using System.Collections;
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class LandscapeSelector : MonoBehaviour
{
    public Text selectedLandscape;
    public GameObject optionPrefab;
    public Transform optionContainer;

    private bool displayingOptions;
    /// <summary>
    /// Set by ToggleOptions and cleared at the end of each LateUpdate, so it marks a release that
    /// already toggled the list this frame.
    /// </summary>
    private bool toggled;
    bool listPopulated;

    // Start is called before the first frame update
    void Start()
    {
        optionContainer.gameObject.SetActive(false);
        listPopulated = false;
    }

    void PupulateList() {
        // The list is built only on the first toggle, so landscapes added afterwards get no
        // option.
        if (!listPopulated) {
            foreach (var lscape in LandscapeManager.I.landscapes) {
                var opt = Instantiate(optionPrefab);
                var landscapeOption = opt.GetComponentPerformance<LandscapeOption>();
                landscapeOption.Init(lscape, this);
                opt.transform.SetParent(optionContainer);
            }
        }
        listPopulated = true;
    }

    void Update() {
        if (selectedLandscape && LandscapeManager.I && LandscapeManager.I.selectedLandscape != null) {
            selectedLandscape.text = LandscapeManager.I.selectedLandscape.name;
        }
    }

    private void LateUpdate() {
        // Button clicks are handled before LateUpdate, so a release on the toggle or on an option
        // has already set toggled, and only other releases start the close check.
        if (!toggled && Input.GetMouseButtonUp(0)) { StartCoroutine(MakeSureInvisible());}
        toggled = false;

    }

    private IEnumerator MakeSureInvisible() {
        // Waits until the end of the frame, then closes the list only if it is still open.
        yield return new WaitForEndOfFrame();
        if (optionContainer.gameObject.activeSelf) {
            ToggleOptions();
        }
    }

    public void ToggleOptions() {
        toggled = true;
        PupulateList();
        optionContainer.gameObject.SetActive(!optionContainer.gameObject.activeSelf);
    }
}
