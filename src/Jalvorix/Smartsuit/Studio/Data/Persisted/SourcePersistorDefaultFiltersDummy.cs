/*
 * No-op default filter persistor. Load leaves the given list unchanged yet returns true, and Save
 * stores nothing but reports success.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
	[CreateAssetMenu(fileName = "PersistorDefaultLiveFiltersDummy.Asset", menuName = "Studio/Persistors/Default live filters dummy", order = 2)]
	public class SourcePersistorDefaultFiltersDummy : SourcePersistorDefaultFilters
	{
		public override bool Load(FiltersStaticList filters)
		{
			return true;
		}

		public override bool Save(FiltersStaticList filters)
		{
			return true;
		}
	}
}
