/*
 * Converts the inherited property to T through GetPropertyAs and passes it to the serialized
 * UnityEvent each time Expose is called. Its reported string value is always empty.
 */
using Studio.Scripts.Definitions.Attributes;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Properties.PropertyExpose
{
	public class PropertyExposeGeneric<T, H> : PropertyBehaviour where H : UnityEvent<T>
	{
		protected override PropertyType Conversion { get; } = PropertyType.Object;

		public H _onExpose;
		
		[ReadOnly]
		[SerializeField]
		private T _previousValue;
		
		public void Expose()
		{
			_onExpose.Invoke(GetPropertyAs<T>());
		}

		protected override string GetStringValue()
		{
			return "";
		}
	}
}
