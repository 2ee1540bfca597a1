/*
 * Keeps an input field's text across sessions in PlayerPrefs under stringname: Start restores it,
 * falling back to initialvalue, and SaveMem stores a new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class RememberInputValue : MonoBehaviour
{

    public string stringname = "a-string";
    public string initialvalue = "default";

    public InputField inputfield;

    // Start is called before the first frame update
    void Start()
    {
        inputfield.text = PlayerPrefs.GetString(stringname, initialvalue);
    }

    public void SaveMem(string input)
    {
        PlayerPrefs.SetString(stringname, input);
    }
}
