/*
 * Mirrors a filtered actor's transform hierarchy onto an instantiated copy of a prefab. The first
 * Do while enabled creates the copy, and every Do then copies position, rotation and scale down
 * the hierarchy. Disposing or disabling destroys the copy, and the next Do creates a new one.
 */
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

public class FilterDebugCopyTransforms : MonoBehaviour, IFilterBeforeGizmo
{
    private bool initialized;
    public GameObject prefab;
    private Transform destination;
    
    [Tooltip("This position for now is only relative.")]
    public Vector3 startPosition = Vector3.zero;

    private void Initialize()
    {
        destination = Instantiate(prefab).transform;
        initialized = true;
    }

    public void Do(Filter filter)
    {
        if (!enabled)
        {
            return;
        }

        if (!initialized)
        {
            Initialize();
        }

        Do(filter.FilteredActor.Actor.transform, destination);
    }

    Vector3 offset = Vector3.zero;
    
    public void OnLoop(Filter filter)
    {
        offset = startPosition;
    }
    
    /// <summary>
    /// Children are paired by index only up to the smaller child count, so extra children on either
    /// side are left alone. startPosition is added at every level; for example, a child at (1,0,0)
    /// with startPosition (0,2,0) lands at (1,2,0).
    /// </summary>
    void Do(Transform source, Transform destination)
    {
        destination.position = source.position + startPosition;
        destination.rotation = source.rotation;
        destination.localScale = source.localScale;

        var min = Mathf.Min(source.childCount, destination.childCount);
        for (int i = 0; i < min; i++)
        {
            Do(source.GetChild(i), destination.GetChild(i));
        }
    }

    public void Dispose()
    {
        if (initialized)
        {
            initialized = false;
            Destroy(destination.gameObject);
        }
    }

    private void OnDisable()
    {
        Dispose();
    }
}
