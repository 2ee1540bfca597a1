/*
 * No-op profile persistor. Save and Delete report success without touching storage, and
 * LoadProfiles returns a new empty list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
	[CreateAssetMenu(fileName = "PersistorProfileFileDummy.Asset", menuName = "Studio/Persistors/Profile file dummy", order = 2)]
	public class SourcePersistorBodyModelDummy : SourcePersistorBodyModel
	{
		public override bool Save(BodyModel profiles)
		{
			return true;
		}

		public override bool Delete(BodyModel p)
		{
			return true;
		}

		public override List<BodyModel> LoadProfiles()
		{
			return new List<BodyModel>();
		}
	}
}
