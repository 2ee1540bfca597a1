/*
 * Lets the user drag across the timeline strip to create a region, and keeps a data source of the
 * loaded file's regions in step with it. OnBeginDrag appends a zero-length region at the pointer
 * time. OnDrag then stretches that region toward the pointer. OnEndDrag applies the last position,
 * records the creation as an undoable command and saves the meta file. The source is resynced on
 * file load, after a region is created, and on undo or redo.
 */
using NorreNix;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit.Studio.Filters;
using Studio.Scripts.Definitions;
using Studio.Scripts.Jalvorix.Recorder.RecorderScripts.Region;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
	public class RegionContainer : DataSourceProvider<RecRegion>, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		RectTransform rectTrans;

		public RectTransform container;

		/// <summary>
		/// Set by OnBeginDrag; OnDrag and OnEndDrag do nothing for a drag that was refused.
		/// </summary>
		public bool successBegin;

		bool creatingRegion;

		/// <summary>
		/// True from the first OnDrag of an accepted drag until its OnEndDrag; region panels read
		/// it to know the last region is still being drawn.
		/// </summary>
		public bool CreatingRegion => creatingRegion;

		/// <summary>
		/// Which edge OnDrag moves. It flips when the pointer passes the other side of the region,
		/// and its true default means a drag that has not yet left the start point moves the end.
		/// </summary>
		bool editingEndFrame = true;

		public int maxRegionsAllowed = 3;

		RegionDataSource _source;

		/// <summary>
		/// Refuses the drag when no file is loaded, the region limit is reached, or the pointer
		/// time already lies inside a region. Otherwise it appends the new region as the last in
		/// the list, which OnDrag and OnEndDrag then edit.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
			if (RawPlayback.currentMetaFile == null)
			{
				successBegin = false;
				return;
			}

			if (RawPlayback.currentMetaFile.regions.Count >= maxRegionsAllowed)
			{
				successBegin = false;
				return;
			}

			var time = GetTime(eventData);

			if (RawPlayback.currentMetaFile.GetRegionByTime(time) != null)
			{
				successBegin = false;
				return;
			}

			successBegin = true;

			// create a new region
			RawPlayback.currentMetaFile.regions.Add(new RecRegion()
			{
				StartTime = time,
				EndTime = time,
				name = RawPlayback.currentMetaFile.MakeUniqueRegionName("segment")
			});
			
			Reset();

			Debug.Log(eventData.position + ", " + GetLocalPoint(eventData.position) + rectTrans.rect.width);
		}

		/// <summary>
		/// Maps the pointer across the strip width into the visible zoom window, then into seconds.
		/// For example, zoom 0.2 to 0.6, local x 250 on a 500 wide strip and duration 10 give 10 *
		/// (0.2 + 0.4 * 0.5) = 4.
		/// </summary>
		public float GetTime(PointerEventData eventData)
		{
			var limitLeft = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.SliderStartTime, 0f);
			var limitRight = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.SliderEndTime, 1f);

			return RawPlayback.currentRecording.Duration * (limitLeft + ((limitRight - limitLeft) * GetLocalPoint(eventData.position).x * 1f / rectTrans.rect.width));
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (RawPlayback.currentMetaFile == null)
			{
				return;
			}

			if (RawPlayback.currentMetaFile.regions.Count > maxRegionsAllowed)
			{
				return;
			}

			if (!successBegin)
			{
				return;
			}

			creatingRegion = true;

			var newTime = GetTime(eventData);

			// The region appended by OnBeginDrag is the last one. The time is clamped into the two
			// bounds GetRegionLimits returns for it.
			var lastRegion = RawPlayback.currentMetaFile.regions[RawPlayback.currentMetaFile.regions.Count - 1];
			var limits = RawPlayback.currentMetaFile.GetRegionLimits(lastRegion, RawPlayback.currentRecording, RecordingSlider.I.LimitBuffer);

			if (newTime < limits[0])
			{
				newTime = limits[0];
			}

			if (newTime > limits[1])
			{
				newTime = limits[1];
			}
			
			// Example: a new region at 4 dragged to 3 moves its start to 3. Dragged on to 5, it
			// then moves the end, giving a region from 3 to 5.
			if (newTime < lastRegion.StartTime)
			{
				editingEndFrame = false;
			}
			else if (newTime > lastRegion.EndTime)
			{
				editingEndFrame = true;
			}

			if (editingEndFrame)
			{
				lastRegion.EndTime = newTime;
			}
			else
			{
				lastRegion.StartTime = newTime;
			}
			
			
			Debug.Log(eventData.position + ", " + GetLocalPoint(eventData.position) + rectTrans.rect.width);

		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (RawPlayback.currentMetaFile == null)
			{
				return;
			}

			if (RawPlayback.currentMetaFile.regions.Count > maxRegionsAllowed)
			{
				return;
			}

			if (!successBegin)
			{
				return;
			}

			creatingRegion = false;

			var lastRegion = RawPlayback.currentMetaFile.regions[RawPlayback.currentMetaFile.regions.Count - 1];
			var newTime = GetTime(eventData);
			var limits = RawPlayback.currentMetaFile.GetRegionLimits(lastRegion, RawPlayback.currentRecording, RecordingSlider.I.LimitBuffer);

			if (newTime < limits[0])
			{
				newTime = limits[0];
			}

			if (newTime > limits[1])
			{
				newTime = limits[1];
			}
			
			if (newTime < lastRegion.StartTime)
			{
				editingEndFrame = false;
			}
			else if (newTime > lastRegion.EndTime)
			{
				editingEndFrame = true;
			}

			if (editingEndFrame)
			{
				lastRegion.EndTime = newTime;
			}
			else
			{
				lastRegion.StartTime = newTime;
			}

			// Undo or redo resyncs the source so the panels match the region list again.
			CommandManager.Execute(
				new CommandRegionCreate(RawPlayback.currentRecording, RawPlayback.currentMetaFile, lastRegion)
					.OnUndoOrRedo(Reset)
			);

			StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.fullpath + ".meta", RawPlayback.currentMetaFile);
			
			Debug.Log(eventData.position + ", " + GetLocalPoint(eventData.position) + rectTrans.rect.width);

		}

		/// <summary>
		/// Converts the current mouse position, not pos, into the strip's local space. pos is
		/// returned unchanged only when the conversion fails.
		/// </summary>
		public Vector3 GetLocalPoint(Vector3 pos)
		{
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTrans, Input.mousePosition, null, out var local))
			{
				return pos;
			}

			Debug.Log(local);

			return local;
		}

		void Start()
		{
			_source = ScriptableObject.CreateInstance<RegionDataSource>();
			rectTrans = this.GetComponentPerformance<RectTransform>();
		
			RawPlayback.OnFileLoaded += RawPlayback_OnFileLoaded;
			RawPlayback.OnFileUnload += RawPlayback_OnFileUnload;
		}

		public void Update()
		{
			rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, container.rect.height);
		}

		void RawPlayback_OnFileUnload()
		{
			_source.Clear();
		}

		void RawPlayback_OnFileLoaded()
		{
			Reset();
		}

		/// <summary>
		/// Needs a loaded meta file, since it reads that file's region list.
		/// </summary>
		public void Reset()
		{
			_source.SyncWith(RawPlayback.currentMetaFile.regions);
		}

		public override StudioDataSource<RecRegion> Source => _source;
	}
}
