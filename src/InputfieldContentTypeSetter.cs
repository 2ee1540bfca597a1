/*
 * Switches the InputField's content type; setPassword and setStandard take no argument so UI
 * events can call them, and the field is cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using Studio.Scripts.Definitions.Performance;

[RequireComponent(typeof(InputField))]
public class InputfieldContentTypeSetter : MonoBehaviour
{
    InputField field;

    public void Awake()
    {
        field = this.GetComponentPerformance<InputField>();
    }

    public void setField(InputField.ContentType type)
    {
        field.contentType = type;
    }

    public void setPassword()
    {
        setField(InputField.ContentType.Password);
    }

    public void setStandard()
    {
        setField(InputField.ContentType.Standard);
    }
}
