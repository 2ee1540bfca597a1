/*
 * Shows and hides a slider wrapper, with speedSliderIsShown deciding which way the toggle goes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedSettings : MonoBehaviour
{
    public GameObject sliderWrapper; 

    private bool speedSliderIsShown;

    void Start()
    {
        // The flag starts false whatever the wrapper's active state, so a wrapper active at start
        // needs two toggles to hide.
        speedSliderIsShown = false;
    }

    public void ToggleSpeedSliderWrapper()
    {
        if (speedSliderIsShown)
        {
            HideSlider();
        }
        else
        {
            ShowSlider();
        }
    }

    public void HideSlider()
    {
        speedSliderIsShown = false;
        sliderWrapper.SetActive(false);
    }

    public void ShowSlider()
    {
        speedSliderIsShown = true;
        sliderWrapper.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
