using Studio.Scripts.Definitions.Generics;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Base behaviour should'n be used for any child components as is, it's abstract
/// </summary>
public abstract class DataSourceManyLookupBehaviour<T> : SerializedMonoBehaviour where T : class
{
    [SerializeField]
    [Required]
    private IChangeableDataSourceGeneric[] dataSources;

    public abstract void LookUp(string value);
    
    /// <summary>
    /// Returns Value or null
    /// </summary>
    protected T FindValue(string value)
    {
        foreach (var dataSource in dataSources)
        {
            if (dataSource.DataListGeneric.FirstOrDefault(val => val.AsValue().Equals(value)) is T element)
            {
                return element;
            }
        }

        return null;
    }
    
#if UNITY_EDITOR
    private void OnValidate()
    {
        if (dataSources == null || dataSources.Length == 0)
        {
            Debug.LogError($"Not suitable DataSource. Please specify data sources", transform);
        }
    }
#endif
}
