/*
 * In player builds, logs each command-line argument through Debug.LogError at Start; editor runs
 * return at once, and Update does nothing.
 */
using System;
using UnityEngine;

public class Main : MonoBehaviour
{
    void Start()
    {
        if(Application.isEditor)return;
        var arguments = Environment.GetCommandLineArgs();
        if (arguments.Length > 0)
        {
            foreach (var argument in arguments)
            {
                Debug.LogError("Starting with : " + argument);
            }
        }
        else
        {
            Debug.LogError("No arguments fuuuuuuuuuck");
        }
    }
    
    void Update()
    {
        
    }
}
