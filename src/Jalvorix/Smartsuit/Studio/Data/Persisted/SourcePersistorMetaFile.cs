/*
 * Abstract ScriptableObject contract to save a recording meta file to a path and load it back.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
	public abstract class SourcePersistorMetaFile : ScriptableObject
	{
		public abstract bool Save(string path, NorreNix.RecMetaFile profile);
		public abstract NorreNix.RecMetaFile Load(string path);
	}
}
