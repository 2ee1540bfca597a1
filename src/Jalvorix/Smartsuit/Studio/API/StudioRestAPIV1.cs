/*
 * Registers the version-1 HTTP routes on a Nancy module, binding each route to the Handler of a
 * command object built with the collaborators the constructor receives. Most routes put the key
 * from the key container into their path, so a client has to know that key to reach them. The
 * command objects do the actual work, and this module only wires them up.
 */
using Nancy;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1;

namespace Jalvorix.Smartsuit.Studio.API
{
    public class StudioRestAPIv1 : NancyModule
    {
        public StudioRestAPIv1(
            IRecorder recorder,
            IExecutor executor,
            IActorsManager actorsManager,
            IApiKeyContainer keyProvider,
            DataSourceBodyProfiles profiles
        )
        {
            // Runs after each route handler in this module, so the CORS headers are added to
            // whatever that handler returned.
            After.AddItemToEndOfPipeline(ctx =>
            {
                ctx.Response.WithHeader("Access-Control-Allow-Origin", "*")
                    .WithHeader("Access-Control-Allow-Methods", "POST,GET,PUT,DELETE")
                    .WithHeader("Access-Control-Allow-Headers", "Accept, Origin, Content-type");
            });

            // Read once, at construction, and used for every keyed route path.
            var apiKey = keyProvider.GetApiKey();

            Get["/v1/" + apiKey + "/client"] =
                parameters => View["templates/client.html"];
            Get["/v1/" + apiKey] = new RestAcknowledgeCommand(this).Handler;
            // This is the only route whose path has no key.
            Get["/v1/intentional/server/error"] = new RestIntentoalError(this).Handler;
            Post["/v1/" + apiKey + "/recording/start"] =
                new RestRecordingCommand(this, recorder, actorsManager, executor).Handler;
            Post["/v1/" + apiKey + "/recording/stop"] = new RestRecordingStopCommand(this, recorder, executor).Handler;
            Post["/v1/" + apiKey + "/calibrate"] = new RestCalibrateCommand(this, actorsManager, executor).Handler;
            Post["/v1/" + apiKey + "/restart"] = new RestRestartCommand(this, actorsManager, executor).Handler;
            Post["/v1/" + apiKey + "/unicast"] = new RestUnicastCommand(this, actorsManager, executor).Handler;
            Post["/v1/" + apiKey + "/broadcast"] = new RestBroadcastCommand(this, actorsManager, executor).Handler;
            Post["/v1/" + apiKey + "/bodymodel"] =
                new RestBodyModelSetCommand(this, actorsManager, executor, profiles).Handler;
            Get["/v1/" + apiKey + "/bodymodel"] = new RestBodyModelGetCommand(this, actorsManager).Handler;
        }
    }
}
