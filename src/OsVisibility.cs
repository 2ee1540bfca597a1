using System;
using UnityEngine;

/// <summary>
/// Operating systems a rule can name.
/// </summary>
public enum OS
{
    None,
    WINDOWS,
    MAC
}

/// <summary>
/// An object and the operating system its visibility rule names.
/// </summary>
[Serializable]
public class OsVisibility
{
    public OS os;
    public GameObject gameObject;
}
