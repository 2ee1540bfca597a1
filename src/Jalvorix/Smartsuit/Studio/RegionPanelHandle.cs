/*
 * Reports a drag on one edge handle of a region panel. OnDrag sets dragging and position on each
 * event, and RegionPanel reads them in its frame update to move the region edge. Every filter on
 * each playback actor's filter stack that implements the matching listener is told when the change
 * begins, moves and ends. The meta file is saved when the drag ends.
 */
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
	public class RegionPanelHandle : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
	{
		[HideInInspector]
		public bool dragging;
		[HideInInspector]
		public Vector2 position;

		public CustomTip tip;

		public GameObject extender;

		public RegionPanel panel;

		[SerializeField]
		DataSourceActors playbackActors;

		public void OnDrag(PointerEventData eventData)
		{
			tip.lockOn = true;
			dragging = true;
			position = eventData.position;
			extender.SetActive(true);

			foreach (var actor in playbackActors)
			{
				var filterStack = actor.Actor.GetComponentInChildrenPerformance<FilteredActor>();

				foreach (var filter in filterStack.filters)
				{
					if (filter is IRegionChangeListener l)
					{
						// notify filter
						l.RegionChange(panel.Value);
					}
				}
			}
		}

		/// <summary>
		/// Keeps the extender visible while the panel's region is still being drawn, and hides it
		/// once neither that nor a drag is in progress.
		/// </summary>
		void Update()
		{
			if (panel.UnderConstruction && !dragging)
			{
				extender.SetActive(true);
				return;
			}

			if (!panel.UnderConstruction && !dragging)
			{
				extender.SetActive(false);
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			tip.lockOn = false;
			dragging = false;
			extender.SetActive(false);
			StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);

			foreach (var actor in playbackActors)
			{
				var filterStack = actor.Actor.GetComponentInChildrenPerformance<FilteredActor>();

				foreach (var filter in filterStack.filters)
				{
					if (filter is IRegionChangeEndListener l)
					{
						// notify filter
						l.RegionChangeEnd(panel.Value);
					}
				}
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			foreach (var actor in playbackActors)
			{
				var filterStack = actor.Actor.GetComponentInChildrenPerformance<FilteredActor>();

				foreach (var filter in filterStack.filters)
				{
					if (filter is IRegionChangeBeginListener l)
					{
						// notify filter
						l.RegionChangeBegin(panel.Value);
					}
				}
			}
		}
	}
}
