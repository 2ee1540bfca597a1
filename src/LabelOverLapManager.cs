/*
 * Reorders this object's children by world z every frame, so labels overlap according to their
 * depth.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LabelOverLapManager : MonoBehaviour
{


    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Pairs of child index and z, cleared and refilled on every Update.
    /// </summary>
    List<KeyValuePair<int, float>> childDepths = new List<KeyValuePair<int, float>>();


    // Update is called once per frame
    void Update()
    {
        childDepths.Clear();

        Transform[] children = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            children[i] = child;
            childDepths.Add(new KeyValuePair<int, float>(i, child.position.z));
        }

        // The list is sorted by ascending z, and each child in turn becomes first sibling. For z
        // values 5, 2 and 9 the final order is 9, 5, 2, so the nearest child is drawn last, on
        // top.
        childDepths.Sort((KeyValuePair<int, float> pair1, KeyValuePair<int, float> pair2) => { return pair1.Value.CompareTo(pair2.Value); });

        foreach (var e in childDepths)
        {
            children[e.Key].SetAsFirstSibling();
        }




    }
}
