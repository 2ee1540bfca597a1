/*
 * Empty component; adding it gives an object no behaviour of its own.
 */
using UnityEngine;

public class StudioScrollbar : MonoBehaviour
{
}
