/*
 * Each frame, when the parent's child count has changed, detaches and reattaches this object so it
 * becomes the parent's last child.
 */
using UnityEngine;

public class ForceToLastChild : MonoBehaviour
{
    int lastcount;
    Transform _parent;
    void Update()
    {
        if (lastcount != transform.parent.childCount)
        {
            _parent = transform.parent;
            transform.parent = null;
            transform.parent = _parent;
            lastcount = transform.parent.childCount;
            Debug.Log("Moves child to last.");
        }
    }
}
