/*
 * Hands an inspector-assigned ScriptableObject to consumers through IHaveSerializedProperty and
 * answers its gameObject with the component's own GameObject.
 */
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions;
using UnityEngine;

namespace Studio.Scripts.Properties
{
	public class ScriptablePropetyProvider : MonoBehaviour, IHaveSerializedProperty
	{
		[SerializeField, OnValueChanged("SaveProperty")]
		private ScriptableObject _property;

		public object Property => _property;

		GameObject IHaveSerializedProperty.gameObject => base.gameObject;

		public void SaveProperty()
		{

		}
	}


}
