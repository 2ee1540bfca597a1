/*
 * Fades this object's CanvasGroup while FullscreenManager.StateVisible is true: toward OffAlpha
 * while the HEADER_MENU_SETTINGS panel is shown, and toward OnAlpha while it is hidden.
 */
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Hider;
using UnityEngine;

public class FadeWhenDropDownPanelOpen : MonoBehaviour
{
    private CanvasGroup cg;
    public float OnAlpha;
    public float OffAlpha;
    public float fadetime;
    /// <summary>
    /// SmoothDamp velocity, carried from frame to frame; fadetime is the smoothing time.
    /// </summary>
    float vel;
    private FloatingPanel _panel;
    /// <summary>
    /// Looked up lazily because FloatingPanel.Get finds a panel only after that panel's Start has
    /// registered it. Until then the getter searches again on each access.
    /// </summary>
    FloatingPanel Panel
    {
        get
        {
            if (!_panel)
            {
                _panel = FloatingPanel.Get(FloatingPanelIdentity.HEADER_MENU_SETTINGS);
            }
            return _panel;
        }
    }

    void Start()
    {
        cg = this.GetComponentPerformance<CanvasGroup>();
    }

    void Update()
    {
        if (FullscreenManager.StateVisible)
        {
            if (Panel)
            {
                var targetAlpha = Panel.PanelVisibility ? OffAlpha : OnAlpha;

                if (targetAlpha != cg.alpha)
                {
                    // SmoothDamp closes in gradually and may never land exactly on the target, so
                    // the alpha snaps once within 0.01. For example, 0.995 heading toward 1
                    // becomes 1, which ends the fade.
                    if(Mathf.Abs(targetAlpha - cg.alpha) < 0.01f )
                    {
                        cg.alpha = targetAlpha;
                        return;
                    }

                    cg.alpha = Mathf.SmoothDamp(cg.alpha, targetAlpha, ref vel, fadetime);
                   
                }
            }
           
           
        }

        
    }
}
