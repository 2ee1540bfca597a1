/*
 * Raises an event carrying the configured feature type each time the BoolVariable changes, and
 * listens only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Jalvorix.Smartsuit.Studio
{

[System.Serializable]
public class UnityEventFeature : UnityEvent<NorreNix.FeatureType>
{

}

public class BoolVariableFeatureBehaviour : MonoBehaviour
{
    [SerializeField] 
    private NorreNix.FeatureType _feature;
    [SerializeField]
    private BoolVariable _variable;
    [SerializeField]
    private UnityEventFeature _onChange;
    
	private void OnEnable()
	{
        _variable.OnChange.AddListener(TriggerOnChange);
    }

    private void TriggerOnChange(bool value)
    {
        // The new bool is ignored, so true and false changes raise the same feature value. Nothing
        // fires on enable.
        _onChange.Invoke(_feature);
    }

    private void OnDisable()
    {
        _variable.OnChange.RemoveListener(TriggerOnChange);
    }
}
}
