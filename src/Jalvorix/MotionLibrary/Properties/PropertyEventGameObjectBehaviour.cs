/*
 * Specializes PropertyEventGeneric for GameObject values: TriggerEvent forwards each value to the
 * serialized _onValue UnityEvent, and Conversion reports PropertyType.Object.
 */
using Studio.Scripts.Properties.PropertyBehaviours;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.MotionLibrary.Properties {
	public class PropertyEventGameObjectBehaviour :
		PropertyEventGeneric<GameObject, UnityEventGameObject> {

		[SerializeField]
		private UnityEventGameObject _onValue;

		protected override void TriggerEvent(GameObject value) {
			_onValue.Invoke(value);
		}

		protected override Studio.Scripts.Properties.PropertyType Conversion { get; } =
			Studio.Scripts.Properties.PropertyType.Object;
	}

}
