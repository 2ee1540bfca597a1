/*
 * Every LateUpdate prints the property on the required Text component, using a configurable
 * pattern that defaults to "{0}". The component also hands an inspector-assigned ScriptableObject
 * to consumers through IHaveSerializedProperty.
 */
using Sirenix.OdinInspector;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.Properties
{
	[RequireComponent(typeof(Text))]
	public class ScriptablePropertyLabel : GenericPropertyBehaviour, IHaveSerializedProperty
	{
		/// <summary>
		/// Odin calls SaveProperty whenever this field changes in the inspector.
		/// </summary>
		[SerializeField, OnValueChanged("SaveProperty")]
		private ScriptableObject _propertyObject;

		[SerializeField]
		private StringReference _format = new StringReference
		{
			constantValue = "{0}"
		};

		private Text _text;

		private void Start()
		{
			_text = this.GetComponentPerformance<Text>();
		}

		private void LateUpdate()
		{
			_text.text = string.Format(_format, GetProperty());
		}

		public object Property => _propertyObject;

		/// <summary>
		/// The explicit implementation answers the interface's gameObject with this component's own
		/// GameObject.
		/// </summary>
		GameObject IHaveSerializedProperty.gameObject => base.gameObject;

		public void SaveProperty()
		{

		}

		protected override string GetStringValue()
		{
			return "";
		}
	}
}
