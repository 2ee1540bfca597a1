/*
 * Calibrates suits through the shared smartsuit command flow. A named suit gets Calibrate
 * directly, with no countdown. The all-suits branch does not use the actor list: it starts the
 * ActorTPoser A-pose with the request's countdown, clamped to zero or more.
 */
using System.Collections.Generic;

using Nancy;

using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    class RestCalibrateCommand : RestBaseSmartsuitCommand<JSonInputV1>
    {
        protected override string ErrorIdentity { get; } = "calibrate";

        protected override string SuccessIdentity { get; } = "calibrated";

        public RestCalibrateCommand(NancyModule module, IActorsManager actorsManager, IExecutor executor)
           : base(module, actorsManager, executor)
        { }

        protected override void ExecuteForAllActors(JSonInputV1 input, IEnumerable<ISmartsuit> actors)
        {
            // CountDownDelay clamps negative values, so a countdown_delay of -3 starts the pose
            // with 0.
            ActorTPoser.I.StartAPose(input.CountDownDelay, false);
        }

        protected override void ExecuteForActor(JSonInputV1 input, ISmartsuit actor) => actor.Calibrate();
    }
}
