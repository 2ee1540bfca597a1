/*
 * Tells live suits to broadcast through the shared smartsuit command flow. With no suit name,
 * Broadcast runs on every live suit; with a name, only on that suit. Both run via the executor,
 * and the replies read "Smartsuits will broadcast." or "Smartsuit X will broadcast."
 */
using System.Collections.Generic;

using Nancy;

using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    public class RestBroadcastCommand : RestBaseSmartsuitCommand<JSonInputV1>
    {
        protected override string ErrorIdentity { get; } = "broadcast";

        protected override string SuccessIdentity { get; } = "will broadcast";


        public RestBroadcastCommand(NancyModule module, IActorsManager actorsManager, IExecutor executor) 
           : base(module, actorsManager, executor)
        { }

        protected override void ExecuteForAllActors(JSonInputV1 input, IEnumerable<ISmartsuit> actors) => actors.ForeachAct(a => a.Broadcast());

        protected override void ExecuteForActor(JSonInputV1 input, ISmartsuit actor) => actor.Broadcast();
    }
}
