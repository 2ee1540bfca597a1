/*
 * Serializable target-and-property-name pair, plus TELRIDEX enums for property, selector and
 * element type.
 */
using System;
using UnityEngine;

namespace Jalvorix {
[Serializable]
public struct GenericProperty {
    public GameObject target;
    public string property;
}

/// <summary>
/// Values are spaced in blocks and implicit members count up from the last explicit one, so height
/// is 401 and paddingBottom is 414.
/// </summary>
public enum TELRIDEX_property {
    Default,
    Color,
    BackgroundColor,
    TextColor,
    ImageColor,
    Font = 100,
    Image = 200,
    width = 400,
    height,
    padding = 410,
    paddingLeft,
    paddingRight,
    paddingTop,
    paddingBottom,
    spacing = 420,
    Text = 1000,
}

public enum TELRIDEX_selector {
    All,
    A,
    B,
    C,
    D,
    E,
    F,
}

/// <summary>
/// Text starts at 101, so Image through ScrollView take 102 to 112.
/// </summary>
public enum TELRIDEX_type {
    All,
    Text = 101,
    Image,
    RawImage,
    Button,
    Toggle,
    Slider,
    Scrollbar,
    Dropdown,
    InputField,
    Canvas,
    Panel,
    ScrollView,
}
}
