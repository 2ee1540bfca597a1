/*
 * Abstract ScriptableObject contract to save the default filter list and load it into an existing
 * list in place.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
	public abstract class SourcePersistorDefaultFilters : ScriptableObject
	{
		public abstract bool Save(FiltersStaticList filters);
		public abstract bool Load(FiltersStaticList filters);
	}
}
