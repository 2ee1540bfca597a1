/*
 * Answers every request with HTTP 200, status OK and the description "v1", whatever the route
 * parameters or body contain.
 */
using Nancy;

using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    public class RestAcknowledgeCommand : RestBaseClass<JSonInputV1>
    {
        public RestAcknowledgeCommand(NancyModule module)
           : base(module)
        { }

        protected override Response Handle(dynamic p, JSonInputV1 input)
        {
            return Respond(HttpStatusCode.OK, STATUS_OK, "v1");
        }
    }
}
