/*
 * Acts as a dropdown field that keeps value and index in step over options, shows the choice in
 * txt, and has the shared SelectOptions panel list the options, receiving the pick by callback.
 */
using Studio.Scripts.Definitions.Performance;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectInput : MonoBehaviour {
    public bool interactable { get => _interactable; set => _interactable = value; }
    bool _interactable = true;

    public List<string> options = new List<string>();
    Button btn;
    string _value;
    public string value {
        get => _value;
        set {
            _value = value;
            // A value missing from options leaves the index at -1.
            _index = options.IndexOf(_value);
            txt.text = _value;
        }
    }
    int _index;
    public int index {
        get => _index;
        set {
            _index = value;
            _value = options[_index];
            txt.text = _value;
        }
    }
    public Text txt;
    RectTransform _rect;
    public int selectedIndex = 0;
    public UnityEvent OnValueChange;

    public bool hasFocus => SelectOptions.I.IsItMe(_rect);

    void Start() {
        _rect = this.GetComponentPerformance<RectTransform>();
        btn = this.GetComponentPerformance<Button>();
        // Applies selectedIndex once references exist; it must be a valid position in options.
        index = selectedIndex;
    }

    void Update() {
        // Pushes the flag to the Button every frame.
        btn.interactable = interactable;
    }

    public void ShowOptions() {
        // Clicking again while its own list is open closes it instead.
        if(SelectOptions.I.IsItMe(_rect)) {
            SelectOptions.I.HideOptions();
            return;
        }
        SelectOptions.I.ShowOptions(_rect, options, (option) => {
            value = option;
            txt.text = option;
            OnValueChange?.Invoke();
        });
    }
}
