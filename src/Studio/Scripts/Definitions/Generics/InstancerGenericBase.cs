/*
 * Serialized MonoBehaviour base whose Count is zero unless a subclass overrides it.
 */
using Sirenix.OdinInspector;

namespace Studio.Scripts.Definitions.Generics
{
	public class InstancerGenericBase : SerializedMonoBehaviour, ICountable
	{
		public virtual int Count { get; }
	}
}
