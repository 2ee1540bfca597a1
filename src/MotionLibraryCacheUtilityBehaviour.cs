/*
 * Inspector button that expires every entry in the motion library cache, injecting the cache
 * property first if it is unset.
 */
using Jalvorix.MotionLibrary;
using Jalvorix.MotionLibrary.Extensions;
using Sirenix.OdinInspector;

public class MotionLibraryCacheUtilityBehaviour : UnityEngine.MonoBehaviour
{
    [MotionLibraryInject]
    MotionLibraryCache Cache { get; set; }
    

    [Button]
    public void FlushCache()
    {
        if(Cache == null)
        {
            this.InjectProperties();
        }

        Cache.ExpireAll();
    }
}
