/*
 * Each frame sets every listed object active exactly when the VariableSetter's IsTrue returns
 * true.
 */
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

public class ObjectsVisibilityBySetterState : MonoBehaviour
{
    public VariableSetter state;
    public List<GameObject> objects;

    void LateUpdate()
    {
        foreach (var o in objects)
        {
            o.SetActive(state.IsTrue());
        }
    }
}
