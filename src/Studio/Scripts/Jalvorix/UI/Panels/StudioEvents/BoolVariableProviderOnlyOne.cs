/*
 * Keeps the given BoolVariableProvider as the only true one: HideAllOthers sets every other true
 * provider to false.
 */
using Studio.Scripts.Definitions.Variables.Provider;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.UI.Panels.StudioEvents
{
public class BoolVariableProviderOnlyOne : MonoBehaviour
{
    public void HideAllOthers(BoolVariableProvider provider)
    {
        // Only active providers are found, and a provider on this object itself is included.
        var providers = GetComponentsInChildren<BoolVariableProvider>();
        foreach (var other in providers)
        {
            if (other != provider && other.Value.Value)
            {
                other.Value.Value = false;
            }
        }
    }
}
}
