/*
 * Builds the standard and enterprise preset lists at start. Every frame it then copies timing and
 * forwarding flags into the shared input data, applies the plan limits and has each preset send. A
 * listener on the allowed-application count switches presets off: all of them at zero, all but the
 * first active one at one, and none when the count is above one.
 */
using System;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Studio.Scripts.Live.Preset {
	public class LivePresetSetup : MonoBehaviour {
		[SerializeField] private LivePresetBin _unity;
		[SerializeField] private LivePresetBin _unreal;
		[SerializeField] private LivePresetBin _mobuPreset;
		[SerializeField] private LivePresetBin _iClone;
		[SerializeField] private LivePresetBin _cartoonAnimator;
		[SerializeField] private LivePresetBin _iSadora;
		[SerializeField] private LivePresetBin _blender;
		[SerializeField] private LivePresetBin _maya;
		[SerializeField] private LivePresetBin _houdini;
		[SerializeField] private LivePresetBin _C4D;
		[SerializeField] private LivePresetBin _defaultPreset;
		[SerializeField] private LivePresetBin _jackPreset;
		[SerializeField] private LivePresetBinDataSource _standardPresets;
		[SerializeField] private LivePresetBinDataSource _enterprisePresets;
		[SerializeField] private IntVariable _allowedApplications;
		[SerializeField] private LicenseVariable _license;
		[SerializeField] private BoolVariable _forwardingIndicator;
		[SerializeField] private StudioInputData _inputData; 
		[SerializeField] private IntVariable _liveForwardOverride;
		[SerializeField] private IntVariable _playbackForwardOverride;

		private TimeMachine _timeMachine;
		/// <summary>
		/// Union of both lists in insertion order; this order decides which active preset stays on
		/// when only one is allowed.
		/// </summary>
		private readonly List<LivePresetBin> _allPresets = new List<LivePresetBin>();		
		protected void Start() {
			_timeMachine = FindObjectOfType<TimeMachine>();
			// Clearing first keeps repeated starts from adding duplicate entries to the shared
			// data sources.
			ClearAllPresets();
			SetupStandardPresets();
			SetupEnterprisePresets();
			_allPresets.ForeachAct(p => { p.Init(); });
			// Example: at value 1 with three presets on, the first one in _allPresets stays on and
			// the other two are switched off.
			_allowedApplications.OnChange.AddListener(val => {
				if (val == 0) {
					_allPresets.WhereAndAct(b => b.On, b => { b.On = false; });						
				} else if (val > 1) {
					// Any value above one sets no limit here.
					return;
				} else {
					bool first = true;
		
					foreach (var p in _allPresets) { 
						if (p.On) {	
							if (first == false )					
								p.On = false;
							first = false;
						}
					}
				}
				
			});
		}

		private void ClearAllPresets() {
			_standardPresets.Clear();
			_enterprisePresets.Clear();
		}

		private void SetupStandardPresets() {
			_standardPresets.Add(_unity);
			_standardPresets.Add(_unreal);
			_standardPresets.Add(_mobuPreset);
			_standardPresets.Add(_iClone);
			_standardPresets.Add(_cartoonAnimator);
			_standardPresets.Add(_blender);
			_standardPresets.Add(_maya);
			_standardPresets.Add(_iSadora);
			_standardPresets.Add(_houdini);	
			_standardPresets.Add(_C4D);
			_standardPresets.Add(_defaultPreset);
			_allPresets.Add(_unity);
			_allPresets.Add(_unreal);
			_allPresets.Add(_mobuPreset);
			_allPresets.Add(_iClone);
			_allPresets.Add(_cartoonAnimator);
			_allPresets.Add(_blender);
			_allPresets.Add(_maya);
			_allPresets.Add(_iSadora);
			_allPresets.Add(_houdini);
			_allPresets.Add(_C4D);
			_allPresets.Add(_defaultPreset);
		}

		private void SetupEnterprisePresets() {
			_enterprisePresets.Add(_jackPreset);
			_allPresets.Add(_jackPreset);
		}

		
		private void LateUpdate() {
			// Playback time comes from the TimeMachine found at Start, and live time comes from
			// the engine frame clock.
			_inputData.PlaybackTime = _timeMachine.Time;
			_inputData.LiveTime = Time.time;
			// Only the value 2 enables forwarding; any other value leaves it off.
			_inputData.ForwardLive = _liveForwardOverride.Value == 2;
			_inputData.ForwardPlayback = _playbackForwardOverride.Value == 2;
			// The restrictions run before sending, so a preset the plan disallows is already off
			// before its Send call this frame.
			UpdateLicenseRestrictions();
			_allPresets.ForeachAct(p => { p.Send(); });
		}

		private void UpdateLicenseRestrictions() {
			// The indicator is true when at least one preset is on and has one or more active
			// endpoints.
			_forwardingIndicator.Value = _allPresets.Count(p => p.On && p.ActiveEndPoints > 0) > 0;
			
		
			// Disallowed presets are switched off every frame, so turning one back on is undone at
			// the next LateUpdate while the plan still disallows it.
			_allPresets
				.WhereAndAct(p => p.On && !p.AllowedInPlan(), p => { p.On = false; });
		}

		private void OnDestroy() {
			_allPresets.ForeachAct(p => { p.Dispose(); });
		}
	}
}
