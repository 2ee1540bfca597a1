/*
 * At Start, renames the object to its parent's name, an underscore and its own name, as in
 * Panel_Button.
 */
using UnityEngine;

public class SuffixParentName : MonoBehaviour
{

    void Start()
    {
        name = transform.parent.name + "_" + name;
    }
}
