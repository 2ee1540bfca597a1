using UnityEngine;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio 
{ 
	public class BrainFootManager
	{
        /// <summary>
        /// Gets a single version of a BrainFoot class.
        /// This class will then handle the prediction.
        /// </summary>
		public static IBrain GetBrainFoot(params BrainBehavior.ModelSettings[] models)
		{
            // Each call builds new sessions and reloads every model file; callers must shut down
            // the previous brain themselves.
            return new NativeMultiBrain(models);
        }
	}
}
