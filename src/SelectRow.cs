/*
 * Shows one option's label and passes it to the shared SelectOptions panel when SelectOption is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectRow : MonoBehaviour {
    string option;
    public Text txt;

    public void Init(string option) {
        this.option = option;
    }

    void Start() {
        txt.text = option;
    }

    public void SelectOption() {
        SelectOptions.I.SelectOption(option);
    }
}
