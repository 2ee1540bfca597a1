using UnityEngine;

/// <summary>
/// A variable that represents a color value
/// </summary>
[CreateAssetMenu(fileName = "ColorVariable.Asset", menuName = "Studio/Variables/Color", order = 0)]
public class ColorVariable : Variable<Color>
{
}
