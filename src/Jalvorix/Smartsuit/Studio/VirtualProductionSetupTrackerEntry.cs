/*
 * A setup list row for one VR tracker that can be dragged onto actors or props. Beginning a drag
 * publishes this row as VirtualProductionDropTracker.Entry and spawns a non-interactive floating
 * copy that follows the mouse; ending the drag clears Entry and destroys the copy. Dragging is
 * blocked while playback is displayed. Each late update pulls the forward flag from the nearest
 * ancestor IControlForward, toggles sub-controls by attachment, and removes attached rows that are
 * not under an actor or prop.
 */
using System;
using static SSRInfo;
using Studio.Scripts.VR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;
using Studio.Scripts.Definitions.Performance;


namespace Jalvorix.Smartsuit.Studio
{
	public class VirtualProductionSetupTrackerEntry : DataViewEntry<VRTrackerHierarchy>, IControlForward,
		IControlVisibility, IBeginDragHandler, IDragHandler, IEndDragHandler, IHaveSelectable
	{
		[Serializable]
		public struct _UI
		{
			public Text txt;
			public GameObject hierarchyUI;
			public GameObject forwardButton;
			public GameObject visibilityButton;
		}

		/// <summary>
		/// Set only on the floating drag copy, which then hides its controls and destroys itself on
		/// mouse release.
		/// </summary>
		public bool isClone { get; private set; } = false;
		public VRTrackerHierarchy Tracker => Value;
		public ISelectable Selectable => Value;
		/// <summary>
		/// The floating copy for the current drag; null outside a drag.
		/// </summary>
		RectTransform _clone;

		[SerializeField] private BoolReference _displayPlayback;

		[FormerlySerializedAs("ui")]
		[SerializeField]
		private _UI _ui;

		protected override void OnEntryStart()
		{
			_ui.txt.text = Value.id.ToString();
		}


		public void OnBeginDrag(PointerEventData eventData)
		{
			// All three drag handlers return early in playback display, so Entry and the copy are
			// never touched then.
			if (_displayPlayback)
			{
				return;
			}
			// The drop target reads this static field to learn which row is being dragged.
			VirtualProductionDropTracker.Entry = this;
			_clone = InstantiateClean();
		}
		/// <summary>
		/// The copy is reparented to the canvas so it draws outside the list layout, initialised
		/// with index 0 and the same tracker, and given a CanvasGroup that blocks no raycasts so
		/// pointer events reach the drop targets beneath it.
		/// </summary>
		private RectTransform InstantiateClean()
		{
			RectTransform clone = PerformanceExtensions.GetComponentPerformance<RectTransform>(Instantiate(gameObject));
			Canvas canvas = gameObject.GetComponentInParentPerformance<Canvas>();
			clone.gameObject.SetActive(true);
			clone.SetParent(canvas.transform);
			clone.GetComponentPerformance<VirtualProductionSetupTrackerEntry>().Init(0, Value, null);
			clone.GetComponentPerformance<VirtualProductionSetupTrackerEntry>().isClone = true;
			var tempCanvasGroup = clone.gameObject.AddComponent<CanvasGroup>();
			tempCanvasGroup.interactable = false;
			tempCanvasGroup.blocksRaycasts = false;
			return clone;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (_displayPlayback)
			{
				return;
			}
			// Offsets the copy up and left by half its height. Example: height 40 puts it at mouse
			// + (−20, 20, 0).
			_clone.position = Input.mousePosition + new Vector3(-1f, 1, 0) * _clone.rect.height / 2f;
		}
		public void OnEndDrag(PointerEventData eventData)
		{
			if (_displayPlayback)
			{
				return;
			}
			// Entry is cleared before the copy is destroyed, so no drop target sees a row whose
			// copy is gone.
			VirtualProductionDropTracker.Entry = null;
			Destroy(_clone.gameObject);
		}
		protected override void LateUpdatePerformance()
		{
			// The search starts from the parent transform rather than this row.
			IControlForward parent = transform.parent.GetComponentInParentPerformance<IControlForward>();
			if (parent != null)
				SetForward(parent.GetForward());
			// Attached rows show only the hierarchy UI, unattached rows only the forward and
			// visibility buttons, and clones none of them.
			if (_ui.hierarchyUI)
				_ui.hierarchyUI.SetActive(Value.IsAttached && !isClone);
			if (_ui.forwardButton)
				_ui.forwardButton.SetActive(!Value.IsAttached && !isClone);
			if (_ui.visibilityButton)
				_ui.visibilityButton.SetActive(!Value.IsAttached && !isClone);

			// A clone also removes itself on left-button release, in addition to OnEndDrag
			// destroying it.
			if (isClone && Input.GetMouseButtonUp(0))
				Destroy(gameObject);
			if (isClone) return;

			// An attached row with no IActorProvider or IPropProvider above it removes itself.
			if (!(gameObject.GetComponentInParentPerformance<IActorProvider>() != null || gameObject.GetComponentInParentPerformance<IPropProvider>() != null) && Value.IsAttached)
				Destroy(gameObject);

		}

		public void SetForward(bool value)
		{
			Value.forward = value;
		}

		public bool GetForward()
		{
			return Value.forward;
		}

		public void SetVisibility(bool value)
		{
			Value.forward = value;
		}

		public bool GetVisibility()
		{
			return Value.visibility;
		}
	}
}
