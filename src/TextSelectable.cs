/*
 * A Selectable subclass that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextSelectable : Selectable
{
}
