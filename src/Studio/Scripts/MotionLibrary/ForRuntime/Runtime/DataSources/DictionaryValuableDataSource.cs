/*
 * Empty concrete data source class for DictionaryValuable items.
 */
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources
{
    public class DictionaryValuableDataSource : StudioDataSource<DictionaryValuable>
    {
        
    }
}
