/*
 * Holds a drawing colour, yellow by default, and a transforms array.
 */
using UnityEngine;

public class DrawHierarchy : MonoBehaviour
{
    public Color _color = Color.yellow;

    Transform[] transforms;
}
