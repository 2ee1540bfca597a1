/*
 * Keeps a set of unit toggle buttons in sync with a body dimensions panel. Clicking a button sets
 * the panel's units, refreshes its values, then raises a static event that every instance hears,
 * so the clicked button's text turns white and the others turn light grey.
 */
using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using static Jalvorix.Units;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

public class CmOrInches : MonoBehaviour
{
    private delegate void UnitClickAction(UnitType unit);

    public BodyDimensionsPanel panel;
    public Button measureButton;
    public UnitType unitType;

    /// <summary>
    /// Static, so one event is shared by every instance; it lets a single click restyle all the
    /// unit buttons at once.
    /// </summary>
    private static event UnitClickAction OnClicked;

    private void Start()
    {
        measureButton.onClick.AddListener(WhenClicked);
        OnClicked += AnyClicked;
    }

    public void WhenClicked() // UI Button
    {
        panel.units = unitType;
        panel.UpdateValues();
        // Raised after the panel update, so every subscribed button, including this one, recolours
        // its text against the newly chosen unit.
        OnClicked(unitType);
    }

    public void AnyClicked(UnitType unit)
    {
        if(unit == unitType)
            this.GetComponentInChildrenPerformance<Text>().color = Colors.White;
        else
            this.GetComponentInChildrenPerformance<Text>().color = Colors.LightGrey;
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static event no longer calls into a destroyed component.
        OnClicked -= AnyClicked;
    }
}
