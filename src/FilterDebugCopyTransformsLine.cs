/*
 * Implements the filter hook with only an initialized flag: Do sets it on the first call and
 * Dispose clears it. OnLoop does nothing, and no transform is changed.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

public class FilterDebugCopyTransformsLine : MonoBehaviour, IFilterBeforeGizmo
{
    private bool initialized;
    
    public void Dispose()
    {
        if (initialized)
        {
            initialized = false;
        }
    }

    private void Initialize()
    {
        initialized = true;
    }

    public void OnLoop(Filter filter)
    {
    }

    public void Do(Filter filter)
    {
        if (!initialized)
        {
            Initialize();
        }
        
    }
}
