/*
 * Tracks three initialization phases (body model, sensors, hub), each with an in-progress flag and
 * a success flag. Step and Status report the current phase or the first failure.
 */
using System;

namespace Jalvorix.Smartsuit
{
	[Serializable]
	public struct InitializingState {
		public bool initializingBodyModel { get; set; }
		public bool initializingSensors { get; set; }
		public bool initializingHub { get; set; }

		public bool initializedBodyModelSuccess { get; set; }
		public bool initializedSensorsSuccess { get; set; }
		public bool initializedHubSuccess { get; set; }

		public float timestamp { get; set; }
		
		/// <summary>
		/// In-progress flags are checked in order, so the earliest active phase wins. Step is 4
		/// whenever nothing is in progress, whether or not it succeeded.
		/// </summary>
		public int Step {
			get {
				if (initializingBodyModel) return 1;
				if (initializingSensors) return 2;
				if (initializingHub) return 3;
				return 4;
			}
		}
			
		public bool Initializing => initializingBodyModel || initializingSensors || initializingHub;
		/// <summary>
		/// Requires every phase to be finished and each success flag to be set.
		/// </summary>
		public bool InitializedSuccessfully => !Initializing && initializedBodyModelSuccess && initializedSensorsSuccess && initializedHubSuccess;

		/// <summary>
		/// Progress messages take precedence over failures. A default instance, with all flags
		/// false, reports the body-model failure message.
		/// </summary>
		public string Status {
			get {
				if (initializingBodyModel) return "Getting body model";
				if (initializingSensors) return "Getting sensor info";
				if (initializingHub) return "Getting hub info";
				
				if (!initializedBodyModelSuccess) return "Failed to get Smartsuit info";
				if (!initializedSensorsSuccess) return "Failed to get sensor info";
				if (!initializedHubSuccess) return "Failed to get hub info";
				
				return "Initialization completed.";
			}
		}
	}
}
