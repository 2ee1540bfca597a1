using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Provide custom validation for inputfield... for more information, see the tail in
/// http://docs.unity3d.com/ScriptReference/UI.InputField.html
/// </summary>
public class ValidateInputIP : MonoBehaviour
{
    public InputField mainInputField;

    public void Start()
    {
        mainInputField.onValidateInput += delegate(string input, int charIndex, char addedChar) { return MyValidate(addedChar); };
    }

	/// <summary>
	/// char validator
	/// </summary>
	/// <param name="charToValidate"></param>
	/// <returns></returns>
    static char MyValidate(char charToValidate)
    {
        // Allows only digits and '.'. A comma is turned into '.', and '\0' makes the input field
        // drop the character.
        switch (charToValidate)
        {
            case ('.'):
            case ('0'):
            case ('1'):
            case ('2'):
            case ('3'):
            case ('4'):
            case ('5'):
            case ('6'):
            case ('7'):
	        case ('8'):
            case ('9'):
                return charToValidate;
            case (','):
                return '.';
            default:
                return  '\0';
        }
    }
}
