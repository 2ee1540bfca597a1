/*
 * Raises onSubmit with the text when Return goes down on the first frame after the field loses
 * focus; framesFromFocus counts that one frame down from 1.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StudioInputField : InputField
{
    int framesFromFocus = -1;
    [SerializeField]private UnityEventString onSubmit;

    void Update()
    {
       if(isFocused)
        {
            framesFromFocus = 1;
            return;
        }

       if(framesFromFocus > 0)
        {
            framesFromFocus--;
            if(framesFromFocus == 0 && Input.GetKeyDown(KeyCode.Return))
            {
                onSubmit.Invoke(text);
            }
        }
    }
}

[System.Serializable]
public class UnityEventString:UnityEvent<string>
{

}
