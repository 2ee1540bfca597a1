/*
 * Shows diagnostics for one DiagnosticsProfile: a suit panel and two glove panels, each given the
 * shared sensor colours and its device from the profile, with each sensor area and toggle button
 * visible only when that device exists. Every started panel registers in a static list and leaves
 * it on destroy, so GetLivePanel can find the panel of a given live actor. The two toggle methods
 * flip whether the suit or glove sensors are shown, and ShowProfileSelector opens or closes the
 * shared profile selector for this panel's actor.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

public class DiagnosticsPanel : DataViewEntry<DiagnosticsProfile>
{
    /// <summary>
    /// Shared by all instances; entries are added in OnEntryStart and removed in OnDestroy.
    /// </summary>
    static readonly List<DiagnosticsPanel> DiagnosticPanels = new List<DiagnosticsPanel>();

    // Suit
    // references
    [Header("Editor Values")]
    public PanelRegionManager.PanelHook hook;
    public SensorColorStates sensorColors;
    public DiagnosticsPanelActor actorPanel;
    public DiagnosticsPanelGlove leftGlovePanel;
    public DiagnosticsPanelGlove rightGlovePanel;
    public GameObject toggleSuitButton;
    public GameObject toggleGlovesButton;
    public GameObject filtersPanel;
    public GameObject fpsText;

    // states
    bool isShowingSuit;
    bool isShowingGloves;

    // static interface
    public static DiagnosticsPanel GetLivePanel(SmartsuitStudioActor actor)
    {
        // Returns null when no registered panel shows this actor or when the actor is not live.
        return DiagnosticPanels.FirstOrDefault(p => p.Actor == actor && p.Actor.isLive);
    }

    /// <summary>
    /// Null when actorPanel is unset; otherwise the actor the suit panel was initialized with.
    /// </summary>
    public SmartsuitStudioActor Actor => actorPanel?.Actor.Actor;

    #region Unity callbacks

    protected override void OnEntryStart()
    {
        base.OnEntryStart();

        // suit
        actorPanel.sensorColors = sensorColors;
        actorPanel.Initialize(Value.actor);
        actorPanel.ToggleSensorsContainer(Value.actor != null);

        isShowingSuit = Value.actor != null;

        // left glove
        leftGlovePanel.sensorColors = sensorColors;
        leftGlovePanel.Initialize(Value.gloveLeft);
        leftGlovePanel.ToggleSensorsContainer(Value.gloveLeft != null);

        // right glove
        rightGlovePanel.sensorColors = sensorColors;
        rightGlovePanel.Initialize(Value.gloveRight);
        rightGlovePanel.ToggleSensorsContainer(Value.gloveRight != null);

        isShowingGloves = Value.gloveLeft != null || Value.gloveRight != null;

        toggleSuitButton.SetActive(Value.actor != null);
        toggleGlovesButton.SetActive(Value.gloveLeft != null || Value.gloveRight != null);

        DiagnosticPanels.Add(this);

        filtersPanel.SetActive(Value.actor != null);

        var count = 0;
        count += Value.actor != null ? 1 : 0;
        count += Value.gloveLeft != null ? 1 : 0;
        count += Value.gloveRight != null ? 1 : 0;
        // The fps text shows only when exactly one device is present; a suit with one glove gives
        // a count of 2 and hides it.
        fpsText.SetActive(count == 1);
    }

    void OnDestroy()
    {
        DiagnosticPanels.Remove(this);
    }

    #endregion

    // button callback
    public void ShowProfileSelector()
    {
        // Pressing again for the actor already shown in the open selector closes the selector
        // instead of reopening it.
        if (PanelProfileSelector.I.gameObject.activeSelf && PanelProfileSelector.I.actor == Actor)
        {
            PanelProfileSelector.I.HidePanel();
            Debug.Log(Actor.name);
            return;
        }

        PanelProfileSelector.I.setHook(hook);
        PanelProfileSelector.I.ShowPanel(Actor);
    }

    public void ToggleActiveSmartSuit()
    {
        isShowingSuit = !isShowingSuit;
        actorPanel.ToggleSensorsContainer(isShowingSuit);
    }

    public void ToggleActiveSmartGloves()
    {
        isShowingGloves = !isShowingGloves;
        // The null checks keep a missing glove's container hidden even while gloves are toggled
        // on.
        leftGlovePanel.ToggleSensorsContainer(isShowingGloves && Value.gloveLeft != null);
        rightGlovePanel.ToggleSensorsContainer(isShowingGloves && Value.gloveRight != null);
    }
}
