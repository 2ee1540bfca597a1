using UnityEngine;

/// <summary>
/// A variable that represents an unsigned int value
/// </summary>
[CreateAssetMenu(fileName = "UIntVariable.Asset", menuName = "Studio/Variables/UInt", order = 0)]
public class UIntVariable : Variable<uint>
{
}
