/*
 * Keeps this canvas drawn above a parent canvas by setting its sorting order every frame to the
 * parent's order plus an offset. The offset is 2 by default, or orderUpValue once overridden.
 */
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Serialization;

namespace Jalvorix.Smartsuit.Studio.Data.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasOrderUp : MonoBehaviour
	{
		[FormerlySerializedAs("myCanvas")] 
		public Canvas MyCanvas;
		[FormerlySerializedAs("parentCanvas")] 
		public Canvas ParentCanvas;
		
		[Tooltip("Enable to override the default canvas order (ParentCanvas + 2) by a custom value")]
		[SerializeField] private bool overrideOrderUpValue;
		[SerializeField] private int orderUpValue;

		void Start()
		{
			MyCanvas = this.GetComponentPerformance<Canvas>();
		}

		public void SetParentCanvas(Canvas newCanvas)
		{
			ParentCanvas = newCanvas;
		}

		/// <summary>
		/// Switches to the custom offset permanently. With the default 5000 and a parent at order
		/// 10, this canvas sorts at 5010.
		/// </summary>
		public void SetOrder(int order = 5000)
		{
			overrideOrderUpValue = true;
			orderUpValue = order;
		}
		
		void LateUpdate()
		{
			// The parent is looked up from the transform's parent only when none is set, so a
			// canvas given through SetParentCanvas is kept.
			if (ParentCanvas == null)
			{
				ParentCanvas = transform.parent.GetComponentInParentPerformance<Canvas>();
			}

			if (overrideOrderUpValue)
			{
				MyCanvas.sortingOrder = ParentCanvas.sortingOrder + orderUpValue;
			}
			else
			{
				MyCanvas.sortingOrder = ParentCanvas.sortingOrder + 2;
			}
		}
	}
}
