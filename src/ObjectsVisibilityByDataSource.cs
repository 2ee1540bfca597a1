/*
 * Each frame, in edit mode too, activates the listed objects when the source is empty and
 * visibleIfEmpty is true, or when the source is non-empty and visibleIfEmpty is false.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using UnityEngine;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class ObjectsVisibilityByDataSource : MonoBehaviour
{
    public StudioData source;
    public bool visibleIfEmpty = true;


    [Space(20)] public List<GameObject> objects;

    void LateUpdate()
    {
        try
        {
            foreach (var o in objects)
            {
                o.SetActive(visibleIfEmpty && source.Count == 0 || !visibleIfEmpty && source.Count > 0);
            }
        }
        catch (System.Exception e)
        {
            // Names the failing component in the log before rethrowing.
            Debug.LogError("Failed for " + this.name);
            throw e;
        }
    }
}
