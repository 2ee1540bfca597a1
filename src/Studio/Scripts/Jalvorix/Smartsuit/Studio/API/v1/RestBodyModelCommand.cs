/*
 * Reads and writes suit body measurements. The get command picks a live suit (the first one, or
 * the one named in the request). It wraps the suit's dimensions in a BodyModel, copies each
 * measurement into a JsonBody and returns it inside the body-model response envelope. The set
 * command first checks that a named profile exists. It then hands over to the shared smartsuit
 * command flow, which queues the work on the executor. Convert builds the model from either the
 * inline body or a stored profile, and is called again for every suit it is applied to.
 */
using System;
using System.Collections.Generic;

using Nancy;

using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;
using UnityEngine;

namespace Studio.Scripts.Jalvorix.Smartsuit.Studio.API.v1
{
    public class RestBodyModelGetCommand : RestBaseClass<JSonInputV1>
    {
        IActorsManager actorsManager;

        public RestBodyModelGetCommand(NancyModule module, IActorsManager actorsManager)
           : base(module)
        {
            this.actorsManager = actorsManager;
        }

        protected override Response Handle(dynamic p, JSonInputV1 input)
        {
            ISmartsuit actor;
            // With no suit name, the first entry of GetLiveActors is used, so the order of that
            // list decides which suit answers.
            if (string.IsNullOrEmpty(input.smartsuit))
            {
                actor = actorsManager.GetLiveActors().FirstOrDefault();
                if (actor == null)
                {
                    // No live suit at all gives HTTP 406 with NO_LIVE_SMARTSUIT and no body field.
                    return Respond(HttpStatusCode.NotAcceptable, STATUS_NO_LIVE_SUIT, string.Format("No live smartsuit available"));
                }
            }
            else
            {
                // A name that matches no live suit is refused with the same status code as having
                // no suits at all.
                actor = actorsManager.GetLiveByNameGeneric(input.smartsuit);
                if (actor == null)
                {
                    return Respond(HttpStatusCode.NotAcceptable, STATUS_NO_LIVE_SUIT, string.Format("Smartsuit {0} not found", input.smartsuit));
                }
            }

            // Only body is assigned, so every value copied below comes from what BodyModel exposes
            // for these dimensions.
            var bm = new BodyModel()
            {
                body = actor.dimensions,
            };

            // The field names are the JSON keys, because JsonUtility writes public fields by name.
            JsonBody jsonBody = new JsonBody
            {
                name = bm.name,
                color_r = bm._Color.r,
                color_g = bm._Color.g,
                color_b = bm._Color.b,
                arm_span = bm.ArmSpan,
                total_height = bm.TotalHeight,
                shoulder_height = bm.ShoulderHeight,
                hip_height = bm.HipHeight,
                hip_width = bm.HipWidth,
                shoulder_width = bm.ShoulderWidth,
                ankle_height = bm.AnkleHeight,
                foot_length = bm.FootLength,
                heel_offset = bm.HeelOffset,
                has_shoes = bm.HasShoes,
                knee_height = bm.KneeHeight,
                manus_length = bm.ManusLength,
                hip_height_2 = bm.HipHeight2,
                hip_width_2 = bm.HipWidth2
            };            

            return Respond(HttpStatusCode.OK, STATUS_OK, "Actor found", jsonBody);

        }

        /// <summary>
        /// This is a static overload with an added body parameter, not an override; the
        /// three-argument calls above still use the base Respond, which sends no body.
        /// </summary>
        protected static Response Respond(HttpStatusCode httpCode, string statusCode, string statusMessage, JsonBody body)
        {
            // The string becomes a Response through Nancy's implicit conversion, and the status
            // code is then set on it.
            var result = (Response)JsonUtility.ToJson(JSonResponseBodyModelV1.Create(statusCode, statusMessage, body));
            result.StatusCode = httpCode;
            return result;
        }

    }

    /// <summary>
    /// Applies an inline body or a stored profile to one or all live suits, using the checks and
    /// threading of RestBaseSmartsuitCommand.
    /// </summary>
    public class RestBodyModelSetCommand : RestBaseSmartsuitCommand<JsonInputBodyModelV1>
    {
        protected override string ErrorIdentity { get; } = "set body model";

        protected override string SuccessIdentity { get; } = "body model set";

        readonly DataSourceBodyProfiles profiles;

        public RestBodyModelSetCommand(NancyModule module, 
            IActorsManager actorsManager, 
            IExecutor executor, 
            DataSourceBodyProfiles profiles)
           : base(module, actorsManager, executor)
        {
            this.profiles = profiles;
        }

        /// <summary>
        /// A profile that is not stored is refused here, before the suits are told OK.
        /// </summary>
        protected override Response Handle(dynamic p, JsonInputBodyModelV1 input)
        {
            // For example, profile "Tall" with no stored match returns 406 INVALID_REQUEST "Cannot
            // set body model. Profile Tall not found." Without this check, Convert would give null
            // and .body would throw later inside the queued callback.
            if (!string.IsNullOrEmpty(input.profile) && Convert(input) == null)
                return Respond(HttpStatusCode.NotAcceptable, STATUS_INVALID_REQUEST, string.Format("Cannot {0}. Profile {1} not found.", ErrorIdentity, input.profile));
            // The cast to object is needed because C# cannot dynamically dispatch a call made
            // through base with a dynamic argument.
            return base.Handle((object)p, input);
        }

        /// <summary>
        /// Convert runs once per suit, so each suit gets its own freshly built model, or a fresh
        /// profile lookup.
        /// </summary>
        protected override void ExecuteForAllActors(JsonInputBodyModelV1 input, IEnumerable<ISmartsuit> actors) => 
            actors.ForeachAct(a => a.SetBodyDimensions(Convert(input).body));

        protected override void ExecuteForActor(JsonInputBodyModelV1 input, ISmartsuit actor) =>
            actor.SetBodyDimensions(Convert(input).body);

        private BodyModel Convert(JsonInputBodyModelV1 input)
        {
            // An empty or missing profile name means the measurements are taken from input.body.
            if (string.IsNullOrEmpty(input.profile))
            {
                return new BodyModel
                {
                    name = input.body.name,
                    _Color = new Color(input.body.color_r, input.body.color_g, input.body.color_b),
                    ArmSpan = input.body.arm_span,
                    TotalHeight = input.body.total_height,
                    ShoulderHeight = input.body.shoulder_height,
                    HipHeight = input.body.hip_height,
                    HipWidth = input.body.hip_width,
                    ShoulderWidth = input.body.shoulder_width,
                    AnkleHeight = input.body.ankle_height,
                    FootLength = input.body.foot_length,
                    HeelOffset = input.body.heel_offset,
                    HasShoes = input.body.has_shoes,
                    KneeHeight = input.body.knee_height,
                    ManusLength = input.body.manus_length,
                    HipHeight2 = input.body.hip_height_2,
                    HipWidth2 = input.body.hip_width_2
                };
                
            }
            else
            {
                // Matches the profile name exactly; an unknown name gives null, which Handle
                // refuses.
                return profiles.Data.FirstOrDefault(d => d.name == input.profile);
            }
        }
    }
}
