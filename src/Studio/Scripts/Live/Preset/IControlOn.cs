/*
 * Hook asked to switch a live preset on, given a callback action.
 */
using System;

namespace Studio.Scripts.Live.Preset {
	public interface IControlOn {
		void TryToTurnOn(LivePreset preset, Action onAction);
	}
}
