/*
 * Adds no members; only fixes ValuableInstancer's type parameters, requiring D be
 * DataSourceProvider of T.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace Studio.Scripts.Definitions.DataSourceProvider
{
    public class ExternalDataSourceInstancer<T, ET, H, D> : ValuableInstancer<T, ET, H, D> where T : ET where ET : IValuable 
        where H : MonoBehaviour, IDataViewEntry<ET> where D : DataSourceProvider<T>
    {

    }
}
