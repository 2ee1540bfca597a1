/*
 * Draws one region on the timeline and lets the user move its edges, rename, select, play, delete
 * or export it. Each frame, UpdatePerformance positions the panel from the region times and the
 * zoom window. While a RegionPanelHandle reports dragging, it turns that handle's pointer position
 * into a clamped start or end time and seeks playback there. Once both handles are released after
 * an edit, it records the change against the pre-drag times as an undoable command and saves the
 * meta file.
 */
using System;
using System.Collections.Generic;
using NorreNix;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Jalvorix.Smartsuit.Studio.Extensions;
using Studio.Scripts.Jalvorix.Recorder.RecorderScripts.Region;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class RegionPanel : DataViewEntry<RecRegion>, IPointerEnterHandler, IPointerExitHandler, IHaveSerializedProperty, IHaveRecRegion
	{

		public Text startFrameTxt;
		public Text endFrameTxt;

		public RegionPanelHandle leftHandle;
		public RegionPanelHandle rightHandle;

		public List<GameObject> activeOnHover;

		public InputField nameField;
		public Image playImg;
		public Image bgImg;

		public RegionContainer container;

		public Sprite pauseIcon;
		public Sprite playIcon;

		public GameObject sameNameErrorPanel;
		public Outline sameNameErrorOutline;

		public Text startTime;
		public Text endTime;

		public Image progress;

		RectTransform rectTrans;
		RectTransform parentTrans;

		bool editing;

		bool continuePlaying;

		float previousLeft;
		float previousRight;

		Color originalBackgroundColor;

		public RecRegion RecordingRegion => Value;

		/// <summary>
		/// True while RegionContainer is still drawing a new region and that region, the last in
		/// the list, is the one this panel shows.
		/// </summary>
		public bool UnderConstruction =>
			container.CreatingRegion
			&& RawPlayback.currentMetaFile.regions[RawPlayback.currentMetaFile.regions.Count - 1] == Value;

		protected override void OnEntryStart()
		{
			container = FindObjectOfType<RegionContainer>();


			// An entry without a region is hidden and skips the rest of setup, so the fields below
			// stay unset.
			if (Value == null)
			{
				gameObject.SetActive(false);
				return;
			}

			sameNameErrorPanel.SetActive(false);
			sameNameErrorOutline.enabled = false;

			foreach (var go in activeOnHover)
			{
				go.SetActive(false);
			}

			rectTrans = this.GetComponentPerformance<RectTransform>();
			parentTrans = rectTrans.parent.GetComponentPerformance<RectTransform>();

			nameField.text = Value.name;
			originalBackgroundColor = bgImg.color;
		}

		protected override void UpdatePerformance()
		{
			var perfMeasure = Performance.StartMeasurement("RegionPanel.updateperfromance");

			var parentWidth = parentTrans.rect.width;

			var left = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.SliderStartTime, 0f);
			var right = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.SliderEndTime, 1f);

			var regionLeft = Value.StartTime * 1f / RawPlayback.currentRecording.Duration;
			var regionRight = Value.EndTime / RawPlayback.currentRecording.Duration;

			// Layout is redone only when the parent width, the zoom window or the region fractions
			// differ from the last layout.
			if (_previousParentWidth != parentWidth
			    || _previousZoomStart != left
			    || _previousZoomEnd != right
			    || _previousRegionStart != regionLeft
			    || _previousRegionEnd != regionRight)
			{
				_previousParentWidth = parentWidth;
				_previousZoomStart = left;
				_previousZoomEnd = right;
				_previousRegionStart = regionLeft;
				_previousRegionEnd = regionRight;

				// Region fractions are mapped into the zoom window and scaled to pixels. For
				// example, zoom 0.25 to 0.75, region 0.35 to 0.45 and width 800 give x 160 and
				// width 160.
				var offsetStart = (regionLeft - left) / (right - left);
				var offsetEnd = (regionRight - left) / (right - left);

				var offsetMinX = offsetStart * parentTrans.rect.width;
				var regionWidth = (offsetEnd - offsetStart) * parentTrans.rect.width;

				rectTrans.offsetMin = new Vector2(offsetMinX, rectTrans.offsetMin.y);
				rectTrans.offsetMax = new Vector2(offsetMinX, rectTrans.offsetMax.y);

				rectTrans.sizeDelta = new Vector2(regionWidth, rectTrans.sizeDelta.y);


				rectTrans.localPosition = new Vector2(rectTrans.localPosition.x, 0);


				startFrameTxt.text = Value.StartTime.ToString();
				endFrameTxt.text = Value.EndTime.ToString();
			}

			var saveEditing = false;

			// On the first frame of a handle drag, the current times are stored so the edit can be
			// recorded against them once the drag ends.
			if (!editing)
			{
				if (leftHandle.dragging || rightHandle.dragging)
				{
					previousLeft = Value.StartTime;
					previousRight = Value.EndTime;
				}
			}

			if (leftHandle.dragging)
			{
				continuePlaying = continuePlaying || RawPlayback.PlayingS;
				saveEditing = true;
				editing = true;

				// The handle position becomes a fraction of the parent width, which is mapped into
				// the zoom window and then into seconds.
				var time = GetNormalizedTime(leftHandle.position);

				var limitLeft = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.SliderStartTime, 0f);
				var limitRight = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.SliderEndTime, 1f);

				time = limitLeft + (time * (limitRight - limitLeft));

				time *= RawPlayback.currentRecording.Duration;

				var limits = RawPlayback.currentMetaFile.GetRegionLimits(Value, RawPlayback.currentRecording, RecordingSlider.I.LimitBuffer);
				
				// The start is kept at least RegionLengthLimit before the end, then clamped into
				// the region limits. The last check keeps it no later than the end, even if the
				// lower limit pushed it past.
				if (time > Value.EndTime - RecordingSlider.I.RegionLengthLimit)
				{
					time = Value.EndTime - RecordingSlider.I.RegionLengthLimit;
				}

				if (time < limits[0])
				{
					time = limits[0];
				}
				
				if(time > limits[1])
				{
					time = limits[1];
				}
				
				if (time > Value.EndTime)
				{
					time = Value.EndTime;
				}

				Value.StartTime = time;

				// Keeps the hover controls shown and seeks playback to the moved edge.
				OnPointerEnter(null);
				RawPlayback.GoToS(time);
			}

			if (rightHandle.dragging)
			{
				continuePlaying = continuePlaying || RawPlayback.PlayingS;
				saveEditing = true;
				editing = true;

				var time = GetNormalizedTime(rightHandle.position);

				var limitLeft = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.SliderStartTime, 0f);
				var limitRight = MemoryBehavior.GetMemorySetting(MemoryBehavior.StudioMemorySetting.SliderEndTime, 1f);

				time = limitLeft + (time * (limitRight - limitLeft));
				
				time *= RawPlayback.currentRecording.Duration;

				var limits = RawPlayback.currentMetaFile.GetRegionLimits(Value, RawPlayback.currentRecording, RecordingSlider.I.LimitBuffer);
				
				// Mirrors the start clamp: the end stays at least RegionLengthLimit after the
				// start, inside the limits, and never before the start.
				if (time < Value.StartTime + RecordingSlider.I.RegionLengthLimit)
				{
					time = Value.StartTime + RecordingSlider.I.RegionLengthLimit;
				}

				if (time < limits[0])
				{
					time = limits[0];
				}
				
				if(time > limits[1])
				{
					time = limits[1];
				}
				
				if (time < Value.StartTime)
				{
					time = Value.StartTime;
				}

				Value.EndTime = time;

				OnPointerEnter(null);
				RawPlayback.GoToS(time);
			}

			// If playback was running at any frame of the drag, it resumes once both handles are
			// released.
			if (!leftHandle.dragging && !rightHandle.dragging && continuePlaying)
			{
				RawPlayback.PlayS();
				continuePlaying = false;
			}

			// Runs on the first frame after a handle drag ends, since saveEditing is set only
			// while a handle is dragging.
			if (editing && !saveEditing)
			{
				editing = false;

				// The copy holds the pre-drag times and Value holds the new ones, so the command
				// carries both states.
				var tempRegion = RecRegion.From(Value);
				tempRegion.StartTime = previousLeft;
				tempRegion.EndTime = previousRight;

				CommandManager.Execute(new CommandRegion(RawPlayback.currentRecording, Value, Value, tempRegion));

				StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
			}

			// The selected region is drawn fully opaque and others at alpha 200; the play icon
			// takes the same alpha.
			bgImg.color = RawPlayback.region == Value ? Colors.ToColor(originalBackgroundColor, 255) : Colors.ToColor(originalBackgroundColor, 200);
			playImg.color = RawPlayback.region == Value ? Colors.GreenA(((byte)(bgImg.color.a * 255))) : Colors.WhiteA(((byte)(bgImg.color.a * 255)));
			playImg.sprite = RawPlayback.region == Value && RawPlayback.PlayingS ? pauseIcon : playIcon;

			startTime.text = Value.StartTime.ToString("0.00");
			// This label shows the region's length, not its end time.
			endTime.text = (Value.EndTime - Value.StartTime).ToString("0.00");

			progress.gameObject.SetActive(RawPlayback.region == Value);

			if (RawPlayback.region == Value)
			{
				// Fraction of the region already played. For example, start 2, duration 4 and
				// current time 3 give 0.25.
				progress.fillAmount = (RawPlayback.S_CurrentTime - Value.StartTime) * 1f / Value.Duration;
			}

			// While the name is being edited or the error panel is shown, the left mouse key is
			// locked through StudioInput.
			if (nameField.isFocused || sameNameErrorPanel.activeSelf)
			{
				StudioInput.LockKey(StudioKey.MouseLeftClick);
			}

			// Hover controls are hidden whenever the left button is up, unless OnPointerExit keeps
			// them for the name field or the error panel.
			if (!StudioInput.GetKey(StudioKey.MouseLeftClick))
			{
				OnPointerExit(null);
			}

			Performance.StopMeasurement(perfMeasure);
		}

		public void CloseSameNameErrorPanel()
		{
			sameNameErrorPanel.SetActive(false);
			sameNameErrorOutline.enabled = false;
			nameField.text = Value.name;
		}

		/// <summary>
		/// The trimmed name is handled in four ways. An unchanged name ends editing, and an empty
		/// one reverts the field. A name already in use shows the error panel and keeps the text.
		/// Anything else is applied and saved.
		/// </summary>
		public void Rename()
		{
			nameField.text = nameField.text.Trim();

			if (Value.name == nameField.text)
			{
				editing = false;

				sameNameErrorPanel.SetActive(false);
				sameNameErrorOutline.enabled = false;

				return;
			}

			if (string.IsNullOrEmpty(nameField.text))
			{
				nameField.text = Value.name;

				sameNameErrorPanel.SetActive(false);
				sameNameErrorOutline.enabled = false;

				return;
			}

			if (RawPlayback.currentMetaFile.RegionNameExists(nameField.text))
			{
				sameNameErrorPanel.SetActive(true);
				sameNameErrorOutline.enabled = true;
				return;
			}
			else
			{
				sameNameErrorPanel.SetActive(false);
				sameNameErrorOutline.enabled = false;
			}

			Value.name = nameField.text;

			editing = false;

			StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
		}

		/// <summary>
		/// The playback selection is cleared first if it points at this region. Undo or redo
		/// resyncs the container's list.
		/// </summary>
		public void RemoveRegion()
		{
			if (RawPlayback.region == Value)
			{
				RawPlayback.region = null;
			}

			CommandManager.Execute(
				new CommandRegionRemove(RawPlayback.currentRecording, RawPlayback.currentMetaFile, Value)
					.OnUndoOrRedo(container.Reset)
			);

			StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
			container.Reset();
		}

		/// <summary>
		/// Pauses when this region is already playing; otherwise selects the region and starts
		/// playback.
		/// </summary>
		public void PlayRegion()
		{
			if (RawPlayback.region == Value && RawPlayback.PlayingS)
			{
				RawPlayback.PauseS();
				return;
			}

			RawPlayback.region = Value;
			RawPlayback.PlayS();
		}

		/// <summary>
		/// Uses the current mouse position in the parent's space. pos is returned only when the
		/// conversion fails.
		/// </summary>
		Vector3 GetLocalPoint(Vector3 pos)
		{
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(parentTrans, Input.mousePosition, null, out var local))
			{
				return pos;
			}

			return local;
		}

		/// <summary>
		/// Maps across the full recording and ignores the zoom window, unlike the handle path,
		/// which uses GetNormalizedTime.
		/// </summary>
		public float GetTime(Vector3 position)
		{
			var point = GetLocalPoint(position);
			var xPos = point.x * 1f / parentTrans.rect.width;

			return RawPlayback.currentRecording.Duration * xPos;
		}

		float GetNormalizedTime(Vector3 position)
		{
			var point = GetLocalPoint(position);
			var xPos = point.x * 1f / parentTrans.rect.width;

			return xPos;
		}

		public void SelectRegion()
		{
			if (RawPlayback.region == Value)
			{
				RawPlayback.region = null;
				return;
			}

			RawPlayback.region = Value;
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			activeOnHover.ForEach(o => o.SetActive(true));
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (!nameField.isFocused && !sameNameErrorPanel.activeSelf)
			{
				activeOnHover.ForEach(o => o.SetActive(false));
			}
		}

		/// <summary>
		/// Extracts the region's time span into a new recording named after the recording and the
		/// region, then adds it to the explorer and re-sorts the rows.
		/// </summary>
		public void MakeRecordingSnippet()
		{
			var fileName = CrossPlatform.Purename(RawPlayback.currentRecording.fullpath) + "-" + Value.name;
			var rec = RawPlayback.currentRecording.ExtractSnip(fileName, Value.StartTime, Value.EndTime);

			var parent = CrossPlatform.ParentFolder(rec.fullpath);
			var finalName = CrossPlatform.Filename(rec.fullpath);

			ExplorerPanel.I.CreateTempFile(ExplorerRow.GetRow(parent), finalName).isTemp = false;
			ExplorerPanel.I.SortRows();
		}

		/// <summary>
		/// Uses the same naming and explorer steps as MakeRecordingSnippet, but the new recording
		/// comes from DuplicateFirstSuit.
		/// </summary>
		public void DuplicateFirstCharacter()
		{
			var fileName = CrossPlatform.Purename(RawPlayback.currentRecording.fullpath) + "-" + Value.name;
			var rec = RawPlayback.currentRecording.DuplicateFirstSuit(fileName);

			var parent = CrossPlatform.ParentFolder(rec.fullpath);
			var finalName = CrossPlatform.Filename(rec.fullpath);

			ExplorerPanel.I.CreateTempFile(ExplorerRow.GetRow(parent), finalName).isTemp = false;
			ExplorerPanel.I.SortRows();
		}

		/// <summary>
		/// The panel itself is the exposed property; SaveProperty writes the meta file.
		/// </summary>
		public object Property => this;

		public void SaveProperty()
		{
			StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
		}

		/// <summary>
		/// Values the last layout used. The -5 starting values make the first frame lay out the
		/// panel unless a computed value is exactly -5.
		/// </summary>
		float _previousParentWidth;
		float _previousZoomStart = -5f;
		float _previousZoomEnd = -5f;
		float _previousRegionStart = -5f;
		float _previousRegionEnd = -5f;
	}
}
