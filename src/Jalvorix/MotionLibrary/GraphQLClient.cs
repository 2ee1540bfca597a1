/*
 * Sends GraphQL queries and mutations as JSON POST bodies to a single endpoint and reports the
 * outcome through a callback as a GraphQLResponse. Query and Mutation each fill a GraphQLRequest
 * and pass it to PostAsync, which serializes it and builds the Unity web request. Request then
 * attaches the token as the Authorization header and sends the request. When it completes, a
 * transport error or a parse failure is wrapped as a response holding one GraphQLError, instead of
 * being thrown.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.MotionLibrary
{
    class GraphQLClient
    {
        private Uri endPoint;
        private JsonSerializerSettings jsonSerializerSettings;
        /// <summary>
        /// The token is fetched again on every access, so Request reads it twice: once for the null
        /// check and once for the header.
        /// </summary>
        public string CognitoToken => GenesisUtilities.GetToken();

        public GraphQLClient(string domain)
        {
            endPoint = new Uri(domain);
            MLDebug.Log(endPoint.ToString());

            // The same settings are used to write requests and to read responses. Camel case makes
            // Query, OperationName and Variables go out as query, operationName and variables.
            jsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
        }

        /// <summary>
        /// timeout is in seconds and goes straight to UnityWebRequest.timeout. A null variables or
        /// operationName leaves that field null in the JSON.
        /// </summary>
        public void Query(string query, object variables, Action<GraphQLResponse> response, int timeout = 7, string operationName = null)
        {
            var request = new GraphQLRequest { Query = query };

            if (variables != null)
            {
                request.Variables = variables;
            }

            if (operationName != null)
            {
                request.OperationName = operationName;
            }

            PostAsync(request, response, timeout);
        }

        public void Mutation(string mutation, object variables, Action<GraphQLResponse> response, int timeout = 7, string operationName = null)
        {
            var request = new GraphQLRequest { Query = mutation };

            if (variables != null)
            {
                request.Variables = variables;
            }

            if (operationName != null)
            {
                request.OperationName = operationName;
            }

            PostAsync(request, response, timeout);
        }

        private void PostAsync(GraphQLRequest request, Action<GraphQLResponse> response, int timeout)
        {
            string json = JsonConvert.SerializeObject(request, jsonSerializerSettings);
            // Put attaches the JSON as a raw upload body, and switching the method to POST sends
            // that body as a POST.
            UnityWebRequest www = UnityWebRequest.Put(endPoint.ToString(), json);
            www.timeout = timeout;
            www.method = "POST";
            Debug.Log(endPoint.ToString());
            Debug.Log(json);
            Request(www, response);
        }

        private void Request(UnityWebRequest www, Action<GraphQLResponse> response)
        {
            // With no token, no request is sent and the callback runs synchronously, before Query
            // or Mutation returns.
            if (CognitoToken == null)
            {
                response.Invoke(new GraphQLResponse { Errors = new GraphQLError[] { GraphQLError.FromString("Missing Cognito token") } });
                return;
            }

            www.SetRequestHeader("Authorization", CognitoToken);

            var operation = www.SendWebRequest();
            operation.completed += op =>
            {
                if (www.isNetworkError || www.isHttpError)
                {
                    MLDebug.LogError(www.error);
                    response.Invoke(new GraphQLResponse { Errors = new GraphQLError[] { GraphQLError.FromString(www.error) } });
                    return;
                }

                MLDebug.Log(www.downloadHandler.text);

                // Only a JsonReaderException is converted into an error response here.
                try
                {
                    response.Invoke(JsonConvert.DeserializeObject<GraphQLResponse>(www.downloadHandler.text, jsonSerializerSettings));
                }
                catch (JsonReaderException e)
                {
                    response.Invoke(new GraphQLResponse { Errors = new GraphQLError[] { GraphQLError.FromString(e.ToString()) } });
                }
            };
        }
    }
}
