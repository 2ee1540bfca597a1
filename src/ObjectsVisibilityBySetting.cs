/*
 * Sets the listed objects active when a solution setting's text equals expectedValue. The check
 * runs again on Start and whenever that one setting changes.
 */
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using UnityEngine;

public class ObjectsVisibilityBySetting : StudioBehavior
{
    public SolutionSettingsManager.Setting setting;
    public string expectedValue;
    public GameObject[] gameObjects;
    bool shouldBeVisible;

    protected void Start()
    {
        base.Start();
        RefreshVisibility();
    }

    protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
    {
        if (this.setting == setting) RefreshVisibility();
    }

    void RefreshVisibility()
    {
        shouldBeVisible = this.GetSetting<object>(setting).ToString() == expectedValue;
    }

    void LateUpdate()
    {
        // Only objects whose state differs are toggled, so unchanged ones are not set every frame.
        gameObjects.WhereAndAct(g => g.activeSelf != shouldBeVisible, g => g.SetActive(shouldBeVisible));
    }
}
