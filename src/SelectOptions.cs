using Studio.Scripts.Definitions.Performance;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SelectOptions : MonoBehaviour {
    public static SelectOptions I;
    List<GameObject> options = new List<GameObject>();
    Action<string> onSelect;
    public GameObject optionPrefab;
    public Transform optionContainer;
    bool showing;
    bool toggled;
    RectTransform _rect;
    public RectTransform caller;

    /// <summary>
    /// It is true only while the list is showing and the caller is this same live RectTransform.
    /// </summary>
    public bool IsItMe(RectTransform caller) => showing && this.caller && this.caller == caller;

    void Awake() {
        I = this;
        HideOptions();
    }

    void Start() {
        _rect = this.GetComponentPerformance<RectTransform>();
    }

    public void ShowOptions(RectTransform caller, List<string> options, Action<string> onSelect) {
        // This clears the rows and caller of any list opened by another input.
        HideOptions();
        toggled = true;
        this.caller = caller;
        this.onSelect = onSelect;
        // The list's reference point is shifted left by half the list's width and down by half the
        // caller's height.
        transform.position = caller.transform.position - new Vector3(_rect.rect.width / 2f, caller.rect.height / 2, 0);
        foreach(string option in options) {
            GameObject newRow = Instantiate(optionPrefab);
            newRow.GetComponentPerformance<SelectRow>().Init(option);
            this.options.Add(newRow);
            newRow.transform.SetParent(optionContainer);
        }
        showing = true;
    }

    IEnumerator MakeSureInvisible() {
        //You need a minimum wait before destroy to allow the UI events to trigger
        yield return new WaitForEndOfFrame();
        if(showing) {
            HideOptions();
        }
    }

    void LateUpdate() {
        //I intentially made toggled only true for one update cycle and false in the otherr, otherwise multiple Update/Awake events could end up setting false during a radio button click in the middle of checking state
        if(!toggled && Input.GetMouseButtonUp(0)) {
            StartCoroutine(MakeSureInvisible());
        }
        // The toggled flag guards only the frame in which it was set.
        toggled = false;
    }

    public void SelectOption(string option) {
        onSelect(option);
    }

    public void HideOptions() {
        caller = null;
        toggled = true;
        foreach(GameObject row in options) {
            Destroy(row);
        }
        options.Clear();
        // The list is moved off-screen rather than deactivated, so LateUpdate keeps running.
        transform.position = new Vector3(-100000, -100000, 0);
        showing = false;
    }
}
