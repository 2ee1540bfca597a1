/*
 * A DataViewEntry that returns itself as its property; SaveProperty has an empty body.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Definitions.DataSourceProvider
{
    public class DataViewEntryWithProperty<T>: DataViewEntry<T>, IHaveSerializedProperty
        where T : IValuable
    {
        public object Property => this;
        
        public void SaveProperty()
        {
        }
    }
}
