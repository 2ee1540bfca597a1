/*
 * Abstract ScriptableObject contract to save, delete and load body model profiles; each concrete
 * asset picks the storage.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
	public abstract class SourcePersistorBodyModel : ScriptableObject
	{
		public abstract bool Save(BodyModel profile);
		public abstract bool Delete(BodyModel p);
		public abstract List<BodyModel> LoadProfiles();
	}
}
