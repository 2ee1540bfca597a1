/*
 * No-op meta file persistor. Load ignores the path and returns a new empty RecMetaFile, and Save
 * writes nothing but reports success.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
	[CreateAssetMenu(fileName = "PersistorProfileFileDummy.Asset", menuName = "Studio/Persistors/Meta file dummy", order = 2)]
	public class SourcePersistorMetaFileDummy : SourcePersistorMetaFile
	{
		public override RecMetaFile Load(string path)
		{
			return new RecMetaFile();
		}

		public override bool Save(string path, RecMetaFile profile)
		{
			return true;
		}
	}
}
