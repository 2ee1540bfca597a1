/*
 * Sets this RectTransform's local y to the float property times its parent's height each
 * LateUpdate.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;

namespace Studio.Scripts.Properties
{
	public class PropertyPosition : PropertyBehaviour
	{

		[SerializeField] private bool isRelative;

		protected override PropertyType Conversion { get; } = PropertyType.Float;
		
		private RectTransform _trans;

		private void Start()
		{
			_trans = this.GetComponentPerformance<RectTransform>();
		}

		private void LateUpdate()
		{
			// For example 0.5 with a parent height of 200 gives y = 100; x is kept.
			var norm = float.Parse(GetProperty());

			var height = _trans.parent.GetComponentPerformance<RectTransform>().rect.height;
			_trans.localPosition = new Vector2(_trans.localPosition.x, norm * height);
		}

		protected override string GetStringValue()
		{
			return "";
		}
	}
}
