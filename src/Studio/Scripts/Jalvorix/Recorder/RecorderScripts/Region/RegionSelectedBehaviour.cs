/*
 * Raises selected with whether this object's region is the playback selection. It fires once after
 * each enable, then only when the selection changes and the answer flips. For example, moving the
 * selection between two other regions fires nothing.
 */
using System;
using NorreNix;
using Studio.Scripts.Definitions.Attributes;
using Studio.Scripts.Definitions.Performance;
using UnityEngine;
using UnityEngine.Events;

namespace Studio.Scripts.Jalvorix.Recorder.RecorderScripts.Region
{
	public class RegionSelectedBehaviour : MonoBehaviour
	{
		RecRegion _region;

		bool _firedOnce;
		RecRegion _previousRegion;
		[ReadOnly]
		[SerializeField]
		bool _previousValue;

		[SerializeField]
		UnityEventBool selected;

		// Start is called before the first frame update
		void Start()
		{
			// The region is read once from the nearest IHaveRecRegion in the parents, so it must
			// exist by Start.
			_region = this.GetComponentInParentPerformance<global::Jalvorix.Smartsuit.Studio.IHaveRecRegion>().RecordingRegion;
		}

		void OnEnable()
		{
			_firedOnce = false;
		}

		// Update is called once per frame
		void Update()
		{
			if (!_firedOnce || global::Jalvorix.Smartsuit.Studio.RawPlayback.region != _previousRegion)
			{
				_previousRegion = global::Jalvorix.Smartsuit.Studio.RawPlayback.region;
				
				if (!_firedOnce || IsSelected() != _previousValue)
				{
					_firedOnce = true;
					_previousValue = IsSelected();
					selected.Invoke(_previousValue);
				}
			}
		}

		bool IsSelected()
		{
			return global::Jalvorix.Smartsuit.Studio.RawPlayback.region == _region;
		}
	}

	[Serializable]
	public class UnityEventBool : UnityEvent<bool> { }
}
