/*
 * Button that, when clicked, opens the shared color picker at positionReference, stores the chosen
 * color, tints img with it and raises OnColorSelected; Start registers the click listener and
 * shows the initial value.
 */
using NorreNix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ColorField : Button
{
    public Color value;
    public Image img;
    public RectTransform positionReference;

    public ColorPickerEvent OnColorSelected;

    protected override void Start()
    {
        base.Start();
        onClick.AddListener(OpenPicker);
        ApplyImageColor();
    }


    private void OpenPicker()
    {
        NorreNix.ColorPicker.I.ShowPanel(positionReference, (c) =>
        {
            value = c;
            img.color = value;
            ApplyImageColor();

            OnColorSelected.Invoke(value);
        });
    }


    private void ApplyImageColor()
    {
        if (img)
        {
            img.color = value;
        }
    }
}

/// <summary>
/// Concrete subclass so a Color-carrying event can be serialized and assigned in the Unity
/// inspector.
/// </summary>
[System.Serializable]
public class ColorPickerEvent : UnityEvent<Color> { }
