using System.Threading;
using System.Threading.Tasks;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Runtime.Common.Variables.Variables;

/// <summary>
/// Base for each sign-in step panel. It handles validation, timed error and tooltip clearing, the
/// progress overlay, cancelling, and the Enter key. Subclasses supply Context and the submit
/// action.
/// </summary>
public abstract class AuthPanel : StudioPanel {
    public CognitoHelper cognito;
    public AuthFormInputVariable formInput;
    public GameObject inputForm;
    public GameObject progressView;
    public GameObject successView;
    protected CancellationTokenSource cts;
    public Vector2 tooltipOffset = Vector2.zero;
    public float showErrorsSeconds = 10;
    public float showToolipSeconds = -1;
    private bool active;
    private float timeToClearErrors = -1f;
    private float timeToClearTooltips = -1f;
    private string tooltipStr;
    protected abstract AuthContext Context { get; }

    protected abstract void OnEnterPressed();
    
    public override void ShowPanel() {
        // set this to true, so the user will be able to access the input settings panel.
        settings.IgnoreBlocking = true;
        // ShowPanel is the only place that sets active; HidePanel clears it. Update ignores Enter
        // and the navigator re-enable while the panel is inactive.
        base.ShowPanel();
        
        if( progressView != null ) {
            progressView.SetActive(false);
        }
        
        // Create a cancellation token for interrupting async tasks
        cts = new CancellationTokenSource();
        
        // Reset the form
        formInput.Value.Reset(Context);
        
        if( successView != null && inputForm != null ) {
            successView.SetActive(false);
            inputForm.SetActive(true);
            // The navigator is turned off here and turned back on by Update on a later frame.
            RefreshNavigator(inputForm);
        } else {
            RefreshNavigator(gameObject);
        }

        active = true;
    }

    protected void ShowSuccessView() {
        if( successView == null || inputForm == null ) {
            return;
        }
        inputForm.SetActive(false);
        successView.SetActive(true);
        successView.GetComponentPerformance<RectTransform>().localPosition = Vector3.zero;
        RefreshNavigator(successView);
    }

    void RefreshNavigator(GameObject obj) {
        PanelNavigator nav = obj.GetComponentPerformance<PanelNavigator>();
        if (nav != null) {
            Debug.Log("Refreshing navigator of obj: " + obj.name);
            nav.enabled = false;
            // Read by Update, which only acts on it while the panel is active.
            enableNavNextFrame = true;
        }
        else {
            Debug.LogWarning("Navigator not found on: " + obj.name);
        }
    }
    private bool enableNavNextFrame = false;

    private void ShowTooltip() {
        SingleTip.I.ShowTip(tooltipStr, this.GetComponentPerformance<RectTransform>(),
            tooltipOffset, SingleTip.TipMode.FOLLOW_TARGET);
    }

    private void HideTooltip() {
        SingleTip.I.HideTip(this.GetComponentPerformance<RectTransform>());
    }

    // Update form with validation rules. Use the built-in UI validation
    // for generic validation rules, but we use a tooltip when reporting errors.
    protected bool ValidateInput() {
        if (!formInput.ValidateInput(Context)) {
            // Every failed validation restarts the error timer.
            timeToClearErrors = Time.realtimeSinceStartup + showErrorsSeconds;
            // A tooltip is shown only when showToolipSeconds is positive. With the default of -1,
            // errors appear only on the form itself.
            if (showToolipSeconds > 0 &&
                !string.IsNullOrEmpty(formInput.Value.tooltipError.Value)) {
                SingleTip.I.followTarget = this.GetComponentPerformance<RectTransform>();
                tooltipStr = formInput.Value.tooltipError.Value;
                ShowTooltip();
                timeToClearTooltips = Time.realtimeSinceStartup + showToolipSeconds;
            }

            return false;
        }

        return true;
    }

    private void SetLoading(bool loading) {
        // Disable all inputs while we're busy (in addition to overlaying the progress indicator).
        foreach (Selectable s in this.GetComponentsInChildrenPerformance<Selectable>())
            s.interactable = !loading;
        
        if( progressView != null ) {
            // If we're busy doing something, show the progress view.
            if( loading ) {
                formInput.Value.UpdateProgressStrings( Context );
                // Moved to the last sibling so it draws above the form and hides it.
                progressView.GetComponentPerformance<Transform>().SetAsLastSibling();
                progressView.SetActive(true);
                progressView.GetComponentPerformance<RectTransform>().localPosition = this.GetComponentPerformance<RectTransform>().localPosition;
                // the progress view can also have a cancel button
                Button cancelBtn = progressView.GetComponentInChildrenPerformance<Button>();
                if (cancelBtn != null) {
                    // The panel reuses one progress view across submissions, so listeners are
                    // cleared first to stop Cancel stacking up.
                    cancelBtn.onClick.RemoveAllListeners();
                    cancelBtn.onClick.AddListener(Cancel);
                }
            }
            else {
                progressView.SetActive(false);
            }
        }
    }
    
    // Submit an async task and return whether we were successful.
    // We disable all inputs and show a progress indicator while we
    // are waiting for the task to finish.
    protected async Task<bool> Submit(Task<CognitoHelper.CognitoResult> task) {
        SetLoading(true);
        // If the task throws, SetLoading(false) never runs, and the inputs stay disabled with the
        // overlay still showing.
        CognitoHelper.CognitoResult result = await task;
        SetLoading(false);

        if (result != CognitoHelper.CognitoResult.Success) {
            timeToClearErrors = Time.realtimeSinceStartup + showErrorsSeconds;
        }

        return result == CognitoHelper.CognitoResult.Success;
    }

    protected void Update() {
        // Clear errors after some amount of time.
        if (timeToClearErrors > 0 && Time.realtimeSinceStartup > timeToClearErrors) {
            timeToClearErrors = -1;
            formInput.Value.ResetErrors();
        }
        // the tips can close faster if the user interacts with the panel (Mouse up only - to prevent the input block from clearing the tooltip (which is a mouse down)
        if (timeToClearTooltips > 0)
        {
            float timeLeft = timeToClearTooltips - Time.realtimeSinceStartup;
            
            // The tooltip closes early on mouse release only after at least one second of its time
            // has passed. Until it closes, it is shown again every frame.
            if ((timeLeft < 0) || (timeLeft < showToolipSeconds -1 && active && Input.GetMouseButtonUp(0) ) ) {
                timeToClearTooltips = -1;
                HideTooltip();
            } else {
                ShowTooltip();
            }
        }

        if (active) {
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)) {
                OnEnterPressed();
            }
        }

        if (active && enableNavNextFrame) {
            enableNavNextFrame = false;
            if (successView != null && inputForm != null) {
                PanelNavigator nav = (successView.activeSelf ? successView : inputForm).GetComponentPerformance<PanelNavigator>();
                if (nav != null) {
                    nav.enabled = true;
                }
            }
            else {
                PanelNavigator nav = this.GetComponentPerformance<PanelNavigator>();
                if (nav != null) {
                    nav.enabled = true;
                }
            }
        }
    }

    public override void HidePanel() {
        active = false;
        base.HidePanel();
    }

    /// <summary>
    /// Any task already holding the old token still sees the cancel. The new source means the next
    /// submit starts uncancelled.
    /// </summary>
    private void Cancel() {
        if(cts != null)
            cts.Cancel();

        // Create a new CancellationTokenSource so we can restart the task later
        cts = new CancellationTokenSource();
    }
}
