using UnityEngine;

/// <summary>
/// Places on an actor that can hold a prop.
/// </summary>
public enum PropSocket
{
    HEAD,
    LEFT_HAND,
    RIGHT_HAND,
    LEFT_FOOT,
    RIGHT_FOOT,
    Left = LEFT_HAND,
    Right = RIGHT_HAND,
    LeftHand = LEFT_HAND,
    RightHand = RIGHT_HAND
}

public enum PropType
{
    None,
    Hybrid,
    Sword
}

/// <summary>
/// Shows one prop per socket on an actor.
/// </summary>
public interface IPropActivator
{
    void SetProp(PropSocket socket, PropType type);
    GameObject GetProp(PropSocket socket, PropType type);
}
