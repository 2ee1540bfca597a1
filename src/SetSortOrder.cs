/*
 * Copies sortOrder onto the Canvas on this object once, at start.
 */
using UnityEngine;

public class SetSortOrder : MonoBehaviour
{
    public int sortOrder;

    private void Start()
    {
        GetComponent<Canvas>().sortingOrder = sortOrder;
    }
}
