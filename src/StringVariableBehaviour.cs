/*
 * Forwards changes of a StringVariable to a UnityEvent and can also send its current value on
 * Start or OnEnable. unregisterOnDisable sets how long the listener stays subscribed: when it is
 * set, the listener is added in OnEnable and removed in OnDisable; otherwise it is added once in
 * Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class StringVariableBehaviour : MonoBehaviour
{
    [SerializeField] private StringVariable _variable;
    [Space(10), SerializeField] private bool unregisterOnDisable;
    [SerializeField] private bool triggerOnStart;
    [SerializeField] private bool triggerOnEnable;
    [Space(10), FormerlySerializedAs("OnChangeEvent"), SerializeField]
    private UnityEventString _onChangeEvent;

    private void Start()
    {
        if (triggerOnStart)
        {
            TriggerOnChange(_variable.Value);
        }

        if (!unregisterOnDisable)
        {
            _variable.OnChange.AddListener(TriggerOnChange);
        }
    }

    private void OnEnable()
    {
        // Unity runs OnEnable before Start on first activation, so with both triggers set the
        // current value is sent twice at startup.
        if (triggerOnEnable)
        {
            TriggerOnChange(_variable.Value);
        }

        if (unregisterOnDisable)
        {
            _variable.OnChange.AddListener(TriggerOnChange);
        }
    }

    private void TriggerOnChange(string value)
    {
        _onChangeEvent?.Invoke(value);
    }

    private void OnDisable()
    {
        if (unregisterOnDisable)
        {
            _variable.OnChange.RemoveListener(TriggerOnChange);
        }
    }
    
    private void OnDestroy()
    {
        if (!unregisterOnDisable)
        {
            _variable.OnChange.RemoveListener(TriggerOnChange);
        }
    }
}
