using System.Collections.Generic;
using Studio.Scripts.Definitions.Generics;
using UnityEngine;
using UnityEngine.Serialization;
using Sirenix.OdinInspector;

/// <summary>
/// Base behaviour should'n be used for any child components as is, it's abstract
/// </summary>
public abstract class DataSourceLookupBehaviour<T> : SerializedMonoBehaviour where T : class
{
    [FormerlySerializedAs("dataSource")]
    [SerializeField]
    [Required]
    private IChangeableDataSourceGeneric dataSource;

    protected IReadOnlyList<T> DataSource => dataSource.DataListGeneric as IReadOnlyList<T>;

    public abstract void LookUp(string value);

    /// <summary>
    /// Returns Value or null
    /// </summary>
    protected T FindValue(string value)
    {
        return dataSource.DataListGeneric.FirstOrDefault(val => val.AsValue().Equals(value)) as T;
    }
    
#if UNITY_EDITOR
    private void OnValidate()
    {
        if (DataSource == null && dataSource != null)
        {
            Debug.LogError($"Not suitable DataSource. Required {typeof(T).ToString().Split('.').Last()}, but assigned {dataSource.GetType().ToString().Split('.').Last()}", transform);
            dataSource = null;
        }
    }
#endif
}
