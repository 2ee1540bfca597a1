/*
 * Covers the screen in front of the UI and pauses parent animations while it is enabled. Start
 * moves it under the nearest Canvas above its parent, centres it and makes it larger than the
 * screen. OnEnable pauses every IHaveAnimation found from this object upward, and OnDisable or
 * OnDestroy resumes the same list.
 */
using System.Collections.Generic;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.EventSystems;

public class BlockScreen : MonoBehaviour
{
    readonly List<IHaveAnimation> _animators = new List<IHaveAnimation>();

    void Start()
    {
        var rectTransform = (RectTransform)transform;
        rectTransform.SetParent(rectTransform.parent.GetComponentInParentPerformance<Canvas>().transform);
        rectTransform.SetAnchor(AnchorPresets.MiddleCenter);
        // Five times the larger screen side: a 1920x1080 screen gives a 9600x9600 square, so it
        // still covers the screen under UI scaling.
        rectTransform.sizeDelta = Vector2.one * (Mathf.Max(Screen.width, Screen.height) * 5);
        rectTransform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        gameObject.AddComponent<NoTip>();
    }


    void OnEnable()
    {
        // The list is added to, not replaced, so resume calls reach each animator collected so
        // far.
        _animators.AddRange(this.GetComponentsInParentPerformance<IHaveAnimation>());
        _animators.ForEach(a => { a.PauseAnimation(); });
    }

    void OnDestroy()
    {
        _animators.ForEach(a => { a.ResumeAnimation(); });
    }

    void OnDisable()
    {
        _animators.ForEach(a => { a.ResumeAnimation(); });
    }
}
