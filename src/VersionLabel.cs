/*
 * Puts SmartsuitStudioVersion.Version into this object's Text component at start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionLabel : MonoBehaviour
{
    void Start()
    {
        GetComponent<Text>().text = SmartsuitStudioVersion.Version;
    }
}
