/*
 * Decides whether an actor should show a performance warning. The warning is raised when the
 * actor's FPS is below 98 or when more than five sensors report magnetic interference, and it is
 * exposed only after the condition has held for over half a second. Evaluate must be called
 * repeatedly to keep the state current.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio
{
    public class ActorPerformanceWarning
    {
        private SmartsuitStudioActor _actor;
        private float _firstTimeWarning = 0.0f;
        private bool _hasWarning;

        public ActorPerformanceWarning(SmartsuitStudioActor actor)
        {
            _actor = actor;
        }

        public void Evaluate()
        {
            bool shouldHaveWarning = _actor.FPS < 98;
            if (!shouldHaveWarning)
            {
                int warnings = 0;
                foreach (var sensor in _actor.CurrentState.sensors)
                {
                    if (sensor.MagneticInterference)
                    {
                        warnings++;
                    }
                }

                // For example, six interfering sensors raise the warning and five do not.
                shouldHaveWarning = warnings > 5;
            }

            if (shouldHaveWarning != _hasWarning)
            {
                _hasWarning = shouldHaveWarning;
                if (_hasWarning)
                {
                    // The timestamp is set only on the transition into the warning, so the
                    // half-second delay counts from its onset.
                    _firstTimeWarning = Time.time;
                }
            }
        }

        public bool HasWarning => _hasWarning && (Time.time - _firstTimeWarning) > 0.5f;
    }
}
