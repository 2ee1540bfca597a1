/*
 * Serializable pair of a UI Image and a Color, with no behaviour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class ColorOption
{
    public Image img;
    public Color color;
}
