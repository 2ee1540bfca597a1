/*
 * Exposes a filtered actor, foot-down flags, body model parameters, a prediction threshold and a
 * brain toggle.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public interface IMachineLearningFilterGizmoData
	{
		FilteredActor FilteredActor { get; }

		bool FootRightDown { get; }
		bool FootLeftDown { get; }

		BodyModelParam GetBodyModelParam ();

		float PredictThreshold { get; }

		bool UseBrain { get; }
	}

}
