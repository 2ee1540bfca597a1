using System;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ArrayElementTitleAttribute : PropertyAttribute
{
    public string Varname;

    public ArrayElementTitleAttribute(string ElementTitleVar)
    {
        Varname = ElementTitleVar;
    }
}

#if UNITY_EDITOR
[CustomPropertyDrawer(typeof(ArrayElementTitleAttribute))]
public class ArrayElementTitleDrawer : PropertyDrawer
{
    public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
    {
        ArrayElementTitleAttribute atb = attribute as ArrayElementTitleAttribute;

        if (property.propertyType == SerializedPropertyType.String)
        {
            label.text = property.stringValue;
            EditorGUI.PropertyField(position, property, label, true);
        }
        else
        {
            EditorGUI.PropertyField(position, property, new GUIContent(label.text), true);
        }

    }
}
#endif
