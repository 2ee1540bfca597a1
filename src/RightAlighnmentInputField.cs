/*
 * Shows a tail-aligned copy of an InputField's text while it is unfocused, and the normal text
 * while it is focused.
 */
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(InputField))]
public class RightAlighnmentInputField : MonoBehaviour
{
    InputField field;

    public Text normalText;
    CanvasGroup normalTextCG;

    public Text rightAlignedText;

    // Start is called before the first frame update
    void Start()
    {
        field = this.GetComponentPerformance<InputField>();

        // Takes as many trailing characters of the field text as normalText currently holds.
        rightAlignedText.text = field.text.Substring(field.text.Length - normalText.text.Length);
        rightAlignedText.gameObject.SetActive(true);
        normalText.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        rightAlignedText.gameObject.SetActive(!field.isFocused);
        normalText.gameObject.SetActive(field.isFocused);

        // For a 10-character field with a 6-character normalText, this gives "..." plus
        // Substring(7), or "hij", keeping the shown length at 6.
        if(field.text.Length > normalText.text.Length && normalText.text.Length > 3)
        {
            rightAlignedText.text = "..." +  field.text.Substring(field.text.Length - normalText.text.Length+3);
            return;
        }
        rightAlignedText.text = field.text.Substring(field.text.Length - normalText.text.Length);
    }
}
