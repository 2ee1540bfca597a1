/*
 * Holds public minimum width and height fields, plus static storage that maps string keys to
 * actions and holds a string callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class MacExtensions : MonoBehaviour
{
    public int minWidth, minHeight;
    int c;

    public MacExtensions()
    {
    }
    static Dictionary<string, Action> menuToAction = new Dictionary<string, Action>();
    private static Action<string> handler;
}
