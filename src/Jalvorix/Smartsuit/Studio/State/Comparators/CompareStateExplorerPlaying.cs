/*
 * Passes only when the base check passes and the recording now in raw playback has the target
 * row's full path.
 */
using NorreNix;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.State.Comparators {
	public class CompareStateExplorerPlaying : CompareStateWithBehaviorGeneric<ExplorerRow> {

		public override bool Pass() {
			return base.Pass() && RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath == target.fullpath;
		}

	}
}
