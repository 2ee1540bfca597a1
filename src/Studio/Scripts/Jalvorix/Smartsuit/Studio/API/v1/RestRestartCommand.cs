/*
 * Restarts suits through the shared smartsuit command flow. With no suit name, every live suit
 * gets Restart; with a name, only that suit does. The call runs via the executor, and the reply is
 * "Smartsuits restarted." or "Smartsuit X restarted."
 */
using Nancy;

using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;
using System.Collections.Generic;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    public class RestRestartCommand : RestBaseSmartsuitCommand<JSonInputV1>
    {
        protected override string ErrorIdentity { get; } = "restart";

        protected override string SuccessIdentity { get; } = "restarted";

        public RestRestartCommand(NancyModule module, IActorsManager actorsManager, IExecutor executor)
           : base(module, actorsManager, executor)
        { }

        protected override void ExecuteForAllActors(JSonInputV1 input, IEnumerable<ISmartsuit> actors) => actors.ForeachAct(a => a.Restart());

        protected override void ExecuteForActor(JSonInputV1 input, ISmartsuit actor) => actor.Restart();
    }
}
