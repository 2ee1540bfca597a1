/*
 * Copies a CompareState's Pass result onto the sibling Selectable's interactable flag every
 * LateUpdate, using the Selectable cached in Start.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Zalvolin.Studio
{
	[RequireComponent(typeof(UnityEngine.UI.Selectable))]
	public class InteractableByState : MonoBehaviour
	{
		public CompareState state;
		
		private Selectable input;

		protected void Start()
		{
			input = this.GetComponentPerformance<Selectable>();
		}

		private void LateUpdate()
		{
			input.interactable = state.Pass();
		}
	}
}
