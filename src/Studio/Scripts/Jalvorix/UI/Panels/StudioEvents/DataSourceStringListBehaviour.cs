/*
 * Turns a StudioData list into one readable string and sends it through an event whenever the data
 * changes, or sends a default string when the list is empty. Start registers for changes and,
 * unless that is suppressed, sends the current text once. TriggerChange sends it on demand.
 */
using System.Text;
using UnityEngine;
using Sirenix.OdinInspector;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class DataSourceStringListBehaviour : SerializedMonoBehaviour
{
    [UnityEngine.SerializeField]
    private UnityEventString _onDataChanged;
    [UnityEngine.SerializeField]
    private string _defaultValue = "";
    [UnityEngine.SerializeField]
    private bool _preventFireOnStart = false;
    [UnityEngine.SerializeField]
    private StudioData _dataSource;

    /// <summary>
    /// The builder is reused across calls, and BuildString clears it before each build.
    /// </summary>
    private StringBuilder _stringBuilder = new StringBuilder();

    private void Start()
    {
        _dataSource.RegisterOnChange(DataChangedInSource);
        if (!_preventFireOnStart)
            DataChangedInSource();
    }

    private void DataChangedInSource()
    {
        if (_onDataChanged != null)
        {
            if (_dataSource != null && _dataSource.Count > 0)
            {
                BuildString();
                _onDataChanged.Invoke(_stringBuilder.ToString());
            }
            else
            {
                _onDataChanged.Invoke(_defaultValue);
            }
        }
    }

    [Button]
    public void TriggerChange()
    {
        DataChangedInSource();
    }

    private void BuildString()
    {
        _stringBuilder.Clear();
        for (int i = 0; i < _dataSource.Count; i++)
        {
            _stringBuilder.Append(_dataSource[i].AsValue());
            // The item before the last gets " & " and earlier ones get ", ". Three items give "A,
            // B & C", two give "A & B", and one gives "A".
            if (i + 2 == _dataSource.Count)
            {
                _stringBuilder.Append(" & ");
            }
            else if (i + 1 < _dataSource.Count)
            {
                _stringBuilder.Append(", ");
            }

        }
    }
}
}
