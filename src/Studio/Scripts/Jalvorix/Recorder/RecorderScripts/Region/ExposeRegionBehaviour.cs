/*
 * Exposes a region picked from a context object for property editing and deletion.
 * SetRegionFromContextGameObject must run first so that Region is set. DeleteRegion follows the
 * same steps as RegionPanel.RemoveRegion, then raises OnDeleteRegionAction.
 */
using NorreNix;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.Recorder.RecorderScripts.Region
{
	public class ExposeRegionBehaviour : MonoBehaviour, IHaveSerializedProperty
	{
		public RecRegion Region { get; set; }

		public RegionContainer container;

		public UnityEvent OnDeleteRegionAction;

		public void SetRegionFromContextGameObject(GameObject region)
		{
			Region = region.GetComponentInParentPerformance<IHaveRecRegion>().RecordingRegion;
		}

		public object Property => Region;

		public void SaveProperty()
		{
			StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);

			// A paused view gets a seek to its own current time after the save; while playing,
			// nothing extra is done.
			if (!RawPlayback.PlayingS)
			{
				RawPlayback.GoToS(RawPlayback.S_CurrentTime);
			}
		}

		void Start()
		{
			container = FindObjectOfType<RegionContainer>();
		}

		public void DeleteRegion()
		{
			if (RawPlayback.region == Region)
			{
				RawPlayback.region = null;
			}

			CommandManager.Execute(
				new CommandRegionRemove(RawPlayback.currentRecording, RawPlayback.currentMetaFile, Region)
					.OnUndoOrRedo(container.Reset)
			);

			StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
			container.Reset();

			OnDeleteRegionAction.Invoke();
		}
	}
}
