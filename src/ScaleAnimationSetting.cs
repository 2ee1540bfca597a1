/*
 * Turns the object to rotationTo when a solution setting is on and back to rotationFrom when it is
 * off, animated by iTween over animationTime. While no tween is running, Update restarts one if
 * the rotation drifts from the target. AnimationComplete snaps to the exact rotation and clears
 * the flags.
 */
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;

public class ScaleAnimationSetting : StudioBehavior
{
    public SolutionSettingsManager.Setting setting;
    public Vector3 rotationFrom;
    public Vector3 rotationTo;
    public float animationTime = 0.3f;
    public iTween.EaseType ease = iTween.EaseType.easeOutCubic;
    bool maximizing;
    bool minimizing;
    bool variable;

    void Start()
    {
        base.Start();
        variable = this.GetSetting<bool>(setting);
    }

    protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object inValue)
    {
        if (this.setting == setting)
        {
            // The change handler reads the setting as an int, with 1 meaning rotationTo, while
            // Start reads it as a bool.
            variable = this.GetSetting<int>(setting) == 1;
            OnStateChange(variable);
        }
    }

    void OnStateChange(bool value)
    {
        maximizing = value;
        minimizing = !value;

        // The tween name matches the one RotateAnimationSetting builds, so on a shared object each
        // component's stop call cancels the other's tween as well.
        iTween.StopByName("rotateAnimationBool_" + gameObject.GetInstanceID());
        iTween.RotateTo(gameObject, iTween.Hash("name", "rotateAnimationBool_" + gameObject.GetInstanceID(), "rotation",
            value ? rotationTo : rotationFrom, "time", animationTime, "onupdatetarget", gameObject,
            "oncompletetarget", gameObject, "oncomplete", "AnimationComplete", "easetype", ease));
    }

    void Update()
    {
        // Both flags start false, so on the first frame an object away from its target starts a
        // tween; while a tween runs they block restarts.
        if (minimizing || maximizing) return;
        Vector3 expectedValue = variable ? rotationTo : rotationFrom;
        if (Quaternion.Angle(transform.rotation, Quaternion.Euler(expectedValue)) > 0f)
        {
            OnStateChange(variable);
        }
    }

    void UpdateSize(float val)
    {
    }

    void AnimationComplete()
    {
        transform.rotation = Quaternion.Euler(variable ? rotationTo : rotationFrom);
        maximizing = false;
        minimizing = false;
    }
}
