/*
 * Rotates the object between rotationFrom and rotationTo with an iTween animation whenever a
 * boolean solution setting changes. While no tween is running, Update restarts one if the rotation
 * differs from the target for the current setting. AnimationComplete snaps to the exact target and
 * clears the running flags.
 */
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;

public class RotateAnimationSetting : StudioBehavior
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
            // Here the setting is read as an int, with 1 meaning rotationTo, while Start reads it
            // as a bool.
            variable = this.GetSetting<int>(setting) == 1;
            OnStateChange(variable);
        }
    }

    void OnStateChange(bool value)
    {
        maximizing = value;
        minimizing = !value;

        // The tween is named per instance, so stopping it cancels only this object's previous
        // rotation before the new one starts.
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
