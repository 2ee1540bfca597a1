using UnityEngine;
using UnityEngine.Events;

// sync a bool variable with enable disable, or other way around - be very careful if using with GO that are disabled in game
public class SyncBoolVariableWithEnableDisable:MonoBehaviour
{
    public BoolVariable variable;
    public bool Reverse; 

    private void Start()
    {
        // In reverse mode the variable drives the object. Otherwise the object's enabled state
        // drives the variable.
        if (Reverse)
        {
            variable.OnChange.AddListener(OnVariableChanged);
            // Applies the current value once, because the listener fires only on later changes.
            gameObject.SetActive(variable.Value);
        }
    }

    private void OnEnable()
    {
        // OnEnable and OnDisable run only while the object itself changes state, so in reverse
        // mode they are left out to avoid a feedback loop.
        if (!Reverse)
            variable.Value = true;
    }
    
    private void OnDisable()
    {
        if (!Reverse)
            variable.Value = false;
    }

    private void OnDestroy()
    {
        variable.OnChange.RemoveListener(OnVariableChanged);
    }

    private void OnVariableChanged(bool val)
    {
        gameObject?.SetActive(val);
    }
}
