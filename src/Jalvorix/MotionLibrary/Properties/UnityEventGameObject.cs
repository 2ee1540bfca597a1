/*
 * A concrete, serializable UnityEvent<GameObject>, so Unity can serialize the event and show it in
 * the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.MotionLibrary.Properties {

	[Serializable]
	public class UnityEventGameObject : UnityEvent<GameObject> {
		
	}
}
