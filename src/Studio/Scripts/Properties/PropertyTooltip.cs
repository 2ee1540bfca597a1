/*
 * Every LateUpdate writes the property into the Tooltip that Start looked up, formatting it with a
 * configurable pattern that defaults to "{0}".
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.Properties
{
	public class PropertyTooltip : GenericPropertyBehaviour
	{
		[SerializeField]
		private StringReference _format = new StringReference
		{
			constantValue = "{0}"
		};

		private Tooltip _tip;
		
		private void Start()
		{
			_tip = this.GetComponentPerformance<Tooltip>();
		}

		private void LateUpdate()
		{
			// Float properties are read through GetPropertyAs<object>, and all others through
			// GetProperty.
			if (Conversion == PropertyType.Float)
			{
				_tip.TipValue = string.Format(_format, GetPropertyAs<object>());
			}
			else
			{
				_tip.TipValue = string.Format(_format, GetProperty());
			}
		}

		protected override string GetStringValue()
		{
			return "";
		}
	}
}
