/*
 * Keeps this object only in builds whose type is listed in types. In play mode it destroys the
 * object otherwise, and in the editor it hides it by scaling it to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BuildElement : MonoBehaviour
{
    public List<StudioBuildType> types;

    void Start()
    {
        if (Application.isPlaying && !types.Contains(Build.buildType))
        {
            Destroy(gameObject);
        }
    }

    void Update() 
    {
        if (Application.isEditor) {
            // The scene's StudioBuild is looked up every frame, so the editor preview follows any
            // change to its buildType.
            if (!types.Contains(FindObjectOfType<StudioBuild>().buildType))
            {
                transform.localScale = Vector3.zero;
            }
            else  
            {
                transform.localScale = Vector3.one;
            }
        }    
    }
}
