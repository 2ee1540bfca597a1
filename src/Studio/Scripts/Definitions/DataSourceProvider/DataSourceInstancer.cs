using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Definitions.DataSourceProvider
{
    /// <summary>
    /// Instancer whose data is a data source asset D; T must derive from the entry type ET.
    /// </summary>
    public class DataSourceInstancer<T, ET, H, D> : ValuableInstancer<T, ET, H, D> where T : ET where ET : IValuable
        where H : MonoBehaviour, IDataViewEntry<ET> where D : StudioDataSource<T>
    {
    }
}
