/*
 * Tags a GameObject with the PropType that Props matches when switching props.
 */
using UnityEngine;

public class Prop : MonoBehaviour
{
    public PropType propType;
}
