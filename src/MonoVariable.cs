using UnityEngine;

/// <summary>
/// A variable that represents a MonoBehaviour value
/// </summary>
[CreateAssetMenu(fileName = "MonoVariable.Asset", menuName = "Studio/Variables/Mono behaviour", order = 0)]
public class MonoVariable : Variable<MonoBehaviour>
{
}
