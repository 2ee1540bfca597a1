/*
 * Animates a float between a set minimum and maximum with iTween, reporting each intermediate
 * value through a step event and firing a done event when a tween finishes. ToMaxValue and
 * ToMinValue start a tween from the last reported value, because a step listener added in Start
 * keeps _startValue tracking the current value. While paused, requests only record the target, and
 * ResumeAnimation replays the latest one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class AnimationFloatBehaviour : MonoBehaviour, IHaveAnimation
{
    [SerializeField]
    private float _startValue;
    [SerializeField]
    private float _minAlpha;
    [SerializeField]
    private float _maxAlpha;
    [SerializeField]
    private float _animationTime;

    [SerializeField]
    private iTween.EaseType _easeType;

    [SerializeField]
    private UnityEvent _onAnimationDone;

    [SerializeField]
    private UnityEventFloat _onAnimationStep;

    private bool _paused = false;
    private float _expectedValue;

    public void ToMaxValue(BaseEventData eventData)
    {
        ToValue(_maxAlpha);
    }

    public void ToMinValue(BaseEventData eventData)
    {
        ToValue(_minAlpha);
    }

    private void Start()
    {
        _onAnimationStep.AddListener(delegate (float val)
        {
            _startValue = val;
        });

        _expectedValue = _startValue;
        // Invoking the step event here pushes the initial value to listeners before any tween
        // runs.
        _onAnimationStep.Invoke(_startValue);
    }

    private void ToValue(float value)
    {
        if (_paused)
        {
            _expectedValue = value;
            return;
        }

        _expectedValue = value;
        // Stopping by the same per-instance name keeps one tween per object, so the new one
        // continues from the last reported value.
        iTween.StopByName("ExpandToFitChildIfBool_" + gameObject.GetInstanceID());
        // "onupdate" and "oncomplete" name UpdateSize and AnimationComplete, which iTween calls on
        // this game object by method name.
        iTween.ValueTo(gameObject, iTween.Hash("name", "ExpandToFitChildIfBool_" + gameObject.GetInstanceID(), "from", _startValue, "to", value, "time", _animationTime, "onupdatetarget", gameObject, "onupdate", "UpdateSize", "oncompletetarget", gameObject, "oncomplete", "AnimationComplete", "easetype", _easeType));
    }

    private void UpdateSize(float value)
    {
        _onAnimationStep.Invoke(value);
    }

    void AnimationComplete()
    {
        _onAnimationDone.Invoke();
    }

    public void PauseAnimation()
    {
        _paused = true;
    }

    public void ResumeAnimation()
    {
        _paused = false;
        ToValue(_expectedValue);
    }
}
