/*
 * Holds no state, and its Start and Update are empty.
 */
using UnityEngine;

public class TagLookup
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
