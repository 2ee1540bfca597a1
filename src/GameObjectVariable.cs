using UnityEngine;

/// <summary>
/// A variable that represents a Gameobject value
/// </summary>
[CreateAssetMenu(fileName = "GameObjectVariable.Asset", menuName = "Studio/Variables/GameObject", order = 0)]
public class GameObjectVariable : Variable<GameObject>
{
}
