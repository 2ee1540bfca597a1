/*
 * ScriptableObject holding a value of T that other code reads, sets and listens to through
 * OnChange. When startup setup is on, the first read or write in a run resets the value to its
 * default or loads it as JSON from PlayerPrefs, then stamps the asset with the shared run ID so
 * this happens once per run. Writes pass through Validate, skip unchanged values unless a subclass
 * raises on the same value, fire OnChange, and then save to PlayerPrefs if persistence is on.
 */
using System;
using Studio.Scripts.Definitions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

/// <summary>
/// Base of all variables
/// </summary>
public class Variable<T> : Printable, IInitializeOnTimestamp
{
	/// <summary>
	/// VariableExtensions compares this with its run ID; equal means startup setup has already run
	/// this run.
	/// </summary>
	public long timestamp { get; set; }

	[SerializeField]
	[TextArea]
	private string _description;

    /// <summary>
    /// The variables value
    /// </summary>
    [SerializeField]
	[FormerlySerializedAs("value")]
	private T _value;

	/// <summary>
	/// When false, InitIfRequired does nothing and the serialized _value is used as is.
	/// </summary>
	[SerializeField]
	[FormerlySerializedAs("requiresInit")]
	[Space(10)]
	[Header("Startup setup")]
	private bool _requiresInit = false;

	[SerializeField]
	[FormerlySerializedAs("defaultValue")]
	private T _defaultValue = default;

	[SerializeField]
	[FormerlySerializedAs("persistInPlayerPrefs")]
	[Space(10)]
	[Header("Persistent setup")]
	private bool _persistInPlayerPrefs = false;

	[SerializeField]
	private string _playerPrefsSuffix;

	/// <summary>
	/// Should the listener be informed even if the variables value is being set to the same value?
	/// </summary>
	protected virtual bool RaiseIfSameValueSet => false;

	public VariableChangedEvent OnChange = new VariableChangedEvent();


	/// <summary>
	/// PlayerPrefs key; a suffix of speed, for example, stores under variable_speed.
	/// </summary>
	private string Key => "variable_" + _playerPrefsSuffix;

	public override string StringValue => Value.ToString();

	public T Value
	{
		get
		{
			InitIfRequired();
			return _value;
		}

		set
		{
			InitIfRequired();
			var validated = Validate(value);

			// Equality is checked after validation, so a FloatVariable clamped to 10 that gets 12
			// while holding 10 raises nothing.
			if (!RaiseIfSameValueSet && Equals(_value, validated))
			{
				return;
			}

			_value = validated;
			// Listeners fire before the value is saved, so a listener reading PlayerPrefs still
			// sees the previous stored value.
			OnChange?.Invoke(validated);
			SaveIfRequired();
		}
	}


	private void InitIfRequired()
	{
		if (!_requiresInit || VariableExtensions.IsInitialized(this))
		{
			return;
		}

		if (_persistInPlayerPrefs)
		{
			// Returns without marking initialised, so every later access retries and the
			// serialized value stays in use.
			if (string.IsNullOrEmpty(_playerPrefsSuffix))
			{
				return;
			}

			if (PlayerPrefs.HasKey(Key))
			{
				try
				{
					_value = StudioSerializerUtility.FromJSon<T>(PlayerPrefs.GetString(Key));
				}
				catch (Exception)
				{
					// Unreadable stored JSON falls back to the default value, with a warning.
					Debug.LogWarning($"Failed to read stored Variable {Key} properly.. using default value instead..");
					_value = _defaultValue;
				}
			}
			else
			{
				_value = _defaultValue;
			}
		}
		else
		{
			_value = _defaultValue;
		}

		// Marking only after the load means a read that fails with an exception outside the try
		// would repeat on the next access.
		VariableExtensions.MarkInitialized(this);
	}

	protected virtual T Validate(T value)
	{
		return value;
	}

	private void SaveIfRequired()
	{
		if (!_persistInPlayerPrefs)
		{
			return;
		}

		if (string.IsNullOrEmpty(_playerPrefsSuffix))
		{
			Debug.LogError($"Not specified player prefs key for {name}");
			return;
		}

		// Stores the validated value as JSON under Key, overwriting any earlier entry.
		PlayerPrefs.SetString(Key, StudioSerializerUtility.ToJson(_value));
	}

	private void TriggerChangeInternal()
	{
		OnChange?.Invoke(Value);
	}

	[Serializable]
	public class VariableChangedEvent : UnityEvent<T>
	{
	}
}
