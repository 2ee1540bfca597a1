using Jalvorix.Smartsuit;
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
public class PanelProfileSelector : StudioPanel
{
    public static PanelProfileSelector I;

    public StudioPanel longPressContainer;

    public BodyModel profile;
    public SmartsuitActor actor;
    public ProfileView profileview;
    public PanelRegionManager.PanelHook bodypanelhook;

    private void Awake()
    {
        // This is the static handle used by ProfileHeadSelector and others. The panel starts
        // hidden.
        I = this;
        HidePanel();
        if (!profileview)
        {
            profileview = this.GetComponentPerformance<ProfileView>();
        }
    }

    void Update()
    {
        
    }

    public override void Buzz()
    {

    }

    public override void ShowPanel()
    {
        base.ShowPanel();
    }
    public void ShowPanel(SmartsuitActor actor)
    {
        // The actor is stored before the panel is shown, so the refreshed profile list and any
        // later apply use it.
        this.actor = actor;
        ShowPanel();
        longPressContainer.HidePanel();

        profileview.Refresh();
    }

    public override void HidePanel()
    {
        base.HidePanel();
        longPressContainer.HidePanel();
    }

    public void ApplyToSuit()
    {
        var bd = profile.body;

        // On success, the avatar under the actor is rescaled to the applied body. On failure, only
        // an error is logged.
        actor.ApplyBodyDimensions(bd
            ,
            (bodyBack) =>
            {
                setBody(actor, bd);
                return;
            },
            delegate
            {
                Debug.LogError("Apply body dimensions failed.");
            }
        );
        // The panel hides after 0.55 seconds whether or not the apply succeeded.
        Invoke("HidePanel", 0.55f);
    }

    public void GetBodyDimensions(SmartsuitActor actor)
    {
        Debug.LogWarning("WHO GOES HERE?");
        actor.GetBodyDimensions(delegate (Body body) {

                Debug.Log("Body got successfully");

            },
            delegate {
                Debug.LogWarning("Something went wrong...");
            }
        );
    }

    public void setBody(SmartsuitActor actor, Body body)
    {
        actor.GetComponentInChildrenPerformance<ScaleAvatar>().AvatarBodyModel.body = body;
        actor.GetComponentInChildrenPerformance<ScaleAvatar>().Refresh();
    }

    public void OpenBodyDimensionsPanel()
    {
        longPressContainer.HidePanel();
        HidePanel();
        BodyDimensionsPanel.I.ShowPanel(actor, profile);
    }

    public void addProfile()
    {
        HidePanel();
        BodyDimensionsPanel.I.ShowPanel(actor, null);
    }
}
}
