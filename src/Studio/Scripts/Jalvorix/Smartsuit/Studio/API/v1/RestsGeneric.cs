/*
 * Base classes for the v1 REST commands. RestBaseClass parses the request body into the input
 * type, calls the subclass's Handle and turns any exception into a JSON error reply.
 * RestBaseSmartsuitCommand adds the suit flow: it refuses when no suit is live, and with an empty
 * suit name it queues ExecuteForAllActors on the executor. With a name, it resolves that suit now
 * and queues ExecuteForActor. Both reply OK before the queued work runs.
 */
using System;
using System.Collections.Generic;

using Nancy;
using Nancy.Extensions;

using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    public abstract class RestBaseClass<I> where I : JSonInputV1
    {
        /// <summary>
        /// These strings are sent as response_code in every JSON reply.
        /// </summary>
        public const string STATUS_OK = "OK";
        public const string STATUS_NO_LIVE_SUIT = "NO_LIVE_SMARTSUIT";
        public const string STATUS_RECORDING_ALREADY_STARTED = "ALREADY_RECORDING";
        public const string STATUS_RECORDING_NOT_STARTED = "NO_ACTIVE_RECORDING";
        public const string STATUS_UNEXPECTED = "UNEXPECTED_ERROR";
        public const string STATUS_MUST_BE_NUMBER = "INPUT_MUST_BE_NUMBER";
        public const string STATUS_INVALID_REQUEST = "INVALID_REQUEST";

        private readonly NancyModule module;

        public RestBaseClass(NancyModule module)
        {
            this.module = module;
        }

        /// <summary>
        /// Errors from body parsing or from Handle both come back as HTTP 406 UNEXPECTED_ERROR with
        /// the exception message, instead of escaping to Nancy.
        /// </summary>
        public Response Handler(dynamic p)
        {
            try
            {
                return Handle(p, GetInput());
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + "\n" + e.StackTrace);
                return Respond(HttpStatusCode.NotAcceptable, STATUS_UNEXPECTED, e.Message);
            }
        }

        /// <summary>
        /// Malformed JSON is ignored, and a null parse result is replaced, so Handle always gets a
        /// non-null input. An empty body therefore gives default values, such as an empty suit
        /// name.
        /// </summary>
        private I GetInput()
        {
            I input = Activator.CreateInstance<I>();
            try
            {
                input = JsonUtility.FromJson<I>(module.Request.Body.AsString());
            }
            catch (Exception)
            {

            }
            if(input == null)
            {
                return Activator.CreateInstance<I>();
            }
            return input;
        }

        protected abstract Response Handle(dynamic p, I input);
        protected virtual bool HandlesInput => false;

        /// <summary>
        /// Nancy's implicit string-to-Response conversion makes the body, and the status code is
        /// then overwritten.
        /// </summary>
        protected virtual Response Respond(HttpStatusCode httpCode, string statusCode, string statusMessage)
        {
            var result = (Response)JsonUtility.ToJson(JSonResponseV1.Create(statusCode, statusMessage));
            result.StatusCode = httpCode;
            return result;
        }
    }

    public abstract class RestBaseSmartsuitCommand<I> : RestBaseClass<I> where I : JSonInputV1
    {
        private readonly IActorsManager actorsManager;
        private readonly IExecutor executor;

        public RestBaseSmartsuitCommand(NancyModule module, IActorsManager actorsManager, IExecutor executor)
            : base(module)
        {
            this.actorsManager = actorsManager;
            this.executor = executor;
        }

        protected override Response Handle(dynamic p, I input)
        {
            Debug.Log(input);
            // With zero live suits, the request is refused even if a suit name is given.
            if (actorsManager.GetLiveCount() > 0)
            {
                if (string.IsNullOrEmpty(input.smartsuit))
                {
                    // GetLiveActors is called inside the queued action, so the suits acted on are
                    // the ones live when it runs, which may differ from the count checked above.
                    executor.Execute(() =>
                    {
                        ExecuteForAllActors(input, actorsManager.GetLiveActors());
                    });

                    return Respond(HttpStatusCode.OK, STATUS_OK, string.Format("Smartsuits {0}.", SuccessIdentity));
                }
                else
                {
                    // The named suit is resolved on the request thread and captured by the queued
                    // action.
                    var actor = actorsManager.GetLiveByNameGeneric(input.smartsuit);
                    if (actor == null)
                    {
                        return Respond(HttpStatusCode.NotAcceptable, STATUS_NO_LIVE_SUIT, string.Format("cannot {0}. the requested suit is not online", ErrorIdentity));
                    }

                    executor.Execute(() =>
                    {
                        ExecuteForActor(input, actor);
                    });
                }
                // Only the named-suit branch reaches here, giving for example "Smartsuit S1
                // restarted."
                return Respond(HttpStatusCode.OK, STATUS_OK, string.Format("Smartsuit {0} {1}.", input.smartsuit, SuccessIdentity));
            }
            else
            {
                return Respond(HttpStatusCode.NotAcceptable, STATUS_NO_LIVE_SUIT, string.Format("Cannot {0}. No live smartsuits connected.", ErrorIdentity));
            }
        }

        /// <summary>
        /// Both hooks run inside the executor's queued action, not on the request thread.
        /// </summary>
        protected abstract void ExecuteForAllActors(I input, IEnumerable<ISmartsuit> actors);

        protected abstract void ExecuteForActor(I input, ISmartsuit actor);

        protected abstract string ErrorIdentity { get; }
        protected abstract string SuccessIdentity { get; }
    }
}
