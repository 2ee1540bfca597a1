/*
 * Three-state button feedback: StartProcess locks the button and shows wait, FinishedProcess shows
 * done, and Update returns to idle once endtime passes. Each state's CanvasGroup crossfades in
 * only after the others have faded to zero, and its object is deactivated at zero alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuccessButton : MonoBehaviour
{
    public enum State
    {
        idle,
        wait,
        done
    }

    public State _state;
    public CanvasGroup idle, wait, done, unavailable;
    public bool _isAvaliable = true;
    public float timeout = 10;
    public float resettime = 5;
    public float crossfadespeed = 1;

    /// <summary>
    /// Alphas from this frame's fades; idle reads last frame's wait and done values, while wait and
    /// done read idle's value already updated this frame.
    /// </summary>
    float idlealpha = 0;
    float waitalpha = 0;
    float donealpha = 0;
    float unavailablealpha = 0;

    public Button button;

    /// <summary>
    /// Unscaled time at which wait times out or done resets; ResetProcess leaves it alone, which is
    /// harmless because the check ignores the idle state.
    /// </summary>
    float endtime;

    public void StartProcess()
    {
        button.interactable = false;
        _state = State.wait;
        endtime = Time.unscaledTime + timeout;
    }

    public void FinishedProcess()
    {
        button.interactable = _isAvaliable;
        _state = State.done;
        endtime = Time.unscaledTime + resettime;
    }

    public void ResetProcess()
    {
        button.interactable = _isAvaliable;
        _state = State.idle;
    }

    public void CancelProcess() {
        ResetProcess();
    }

    public void SetAvaliable(bool set)
    {
        _isAvaliable = set;
        button.interactable = set;
    }

    private void OnEnable()
    {
        ResetProcess();

        idlealpha = 1;
        waitalpha = 0;
        donealpha = 0;
        unavailablealpha = 0;

        if (idle) idle.alpha = 1;
        if (wait) wait.alpha = 0;
        if (done) done.alpha = 0;
        if (unavailable) unavailable.alpha = 0;
    }

    void Update()
    {
        // While unavailable, wait or done is held past endtime, since the reset also requires
        // _isAvaliable.
        if (endtime < Time.unscaledTime && _state != State.idle && _isAvaliable)
        {
            ResetProcess();
        }

        if (idle)
        {
            // With crossfadespeed 1 a full fade takes one second; idle starts rising only once
            // wait and done are both at 0.
            idlealpha = Mathf.Clamp01(idle.alpha + Time.deltaTime * crossfadespeed  * ((_state == State.idle && waitalpha == 0 && donealpha == 0) ? 1f : -1));
            idle.alpha = idlealpha;
            idle.gameObject.SetActive(idlealpha > 0);
        }
        if (wait)
        {
            waitalpha = Mathf.Clamp01(wait.alpha + Time.deltaTime * crossfadespeed  * ((_state == State.wait && idlealpha == 0) ? 1f : -1));
            wait.alpha = waitalpha;
            wait.gameObject.SetActive(waitalpha > 0);
        }
        if (done)
        {
            donealpha = Mathf.Clamp01(done.alpha + Time.deltaTime * crossfadespeed  * ((_state == State.done && waitalpha == 0 && idlealpha == 0) ? 1f : -1));
            done.alpha = donealpha;
            done.gameObject.SetActive(donealpha > 0);
        }
        if (unavailable)
        {
            // Shown over idle when unavailable; it fades independently of the other three groups.
            unavailablealpha = Mathf.Clamp01(unavailable.alpha + Time.deltaTime * crossfadespeed  * ((_state == State.idle && _isAvaliable == false) ? 1f : -1));
            unavailable.alpha = unavailablealpha;
            unavailable.gameObject.SetActive(unavailablealpha > 0);
        }
    }
}
