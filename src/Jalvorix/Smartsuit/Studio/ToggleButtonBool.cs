/*
 * Mirrors a BoolVariable on a button. Toggle flips the value, and the variable's OnChange event
 * calls ApplyState, which shows the icon, color and tooltip of stateTrue or stateFalse. Start
 * subscribes and OnDestroy unsubscribes.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
namespace Jalvorix.Smartsuit.Studio {
	[ExecuteInEditMode]
	public class ToggleButtonBool : MonoBehaviour {
		[System.Serializable]
		public struct BoolToggleState {
			public string name;
			public Sprite icon;
			public Color color;
			public string tooltip;
		}
		Tooltip tooltip;

		public BoolVariable variable;
		public BoolToggleState stateTrue;
		public BoolToggleState stateFalse;

		public Image bgImg;

		private BoolToggleState CurrentState => variable.Value ? stateTrue : stateFalse;

		public void Toggle() {
			variable.Value = !variable.Value;
		}
		void Start () {
			variable.OnChange.AddListener(OnVariableChange);
			// Falls back to a Tooltip on this object when none is assigned.
			if (!tooltip) {
				tooltip = this.GetComponentPerformance<Tooltip>();
			}
			ApplyState();
		}
		void OnDestroy() {
			variable.OnChange.RemoveListener(OnVariableChange);
		}
		void OnVariableChange(bool val) {
			ApplyState();
		}

		void ApplyState() {
			bgImg.sprite = CurrentState.icon;
			bgImg.color = CurrentState.color;
			SetTooltip(CurrentState.tooltip);
		}

		void SetTooltip(string tip) {
			// An empty tip leaves the previous tooltip text in place.
			if (tooltip && tip != "") {
				tooltip.tip = tip;
			}
		}
	}
}
