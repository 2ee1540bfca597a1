/*
 * Reports whether a value exists in the data source by invoking two events with opposite booleans.
 */
using System;
using Studio.Scripts.Definitions.Generics.Behaviours;
using UnityEngine;

[Serializable]
internal class DataSourceBoolLookupBehaviour : DataSourceLookupBehaviour<Jalvorix.Smartsuit.IValuable>
{
    [SerializeField] 
    protected UnityEventBool onValueExist;
    [SerializeField] 
    protected UnityEventBool onValueNotExist;

    public override void LookUp(string value)
    {
        var exist = FindValue(value);
        // Both events fire on every lookup: a match sends true to onValueExist and false to
        // onValueNotExist, and a miss does the reverse.
        onValueExist?.Invoke(exist != null);
        onValueNotExist?.Invoke(exist == null);
    }
}
