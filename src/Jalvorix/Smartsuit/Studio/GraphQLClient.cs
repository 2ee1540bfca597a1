/*
 * Sends GraphQL queries and mutations as HTTP POST requests and hands the outcome to a
 * caller-supplied callback. Query and Mutation build the same request object, PostAsync serializes
 * it with camel-case property names, and Request adds an Authorization header for non-public
 * clients before sending. A missing token, a network or HTTP error, or a malformed JSON body is
 * turned into a GraphQLResponse whose Errors holds one message, so callers check Errors before
 * reading Data. The remaining types describe the request body, the response and its error
 * locations.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.Networking;

namespace Jalvorix.Smartsuit.Studio
{
    public class GraphQLClient
    {
        public delegate string AccessTokenDelegate();
        /// <summary>
        /// Called for each non-public request; the string it returns is used as the raw
        /// Authorization header value.
        /// </summary>
        private AccessTokenDelegate accessTokenDelegate;
        private Uri endPoint;
        private JsonSerializerSettings jsonSerializerSettings;
        private bool isPublic;

        /// <summary>
        /// isPublic selects which host prefix is put in front of domain and also decides whether
        /// requests need a token at all.
        /// </summary>
        public GraphQLClient(string domain, bool isPublic = false, AccessTokenDelegate accessTokenDelegate = null)
        {
            this.isPublic = isPublic;
            if (isPublic)
            {
                endPoint = new Uri("https://rmp-gql-public." + domain + "/graphql");
            }
            else
            {
                endPoint = new Uri("https://rmp-gql." + domain + "/graphql");
            }

            this.accessTokenDelegate = accessTokenDelegate;

            // Makes Query, OperationName and Variables serialize as query, operationName and
            // variables; the same settings are used to read responses.
            jsonSerializerSettings = new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
        }

        public void Query(string query, object variables, Action<GraphQLResponse> response, int timeout = 7,
            string operationName = null)
        {
            GraphQLRequest request = new GraphQLRequest()
            {
                Query = query
            };

            // Left unset, these properties stay null and are still written to the JSON body as
            // null, since the serializer settings do not drop nulls.
            if (variables != null)
            {
                request.Variables = variables;
            }
            
            if (operationName != null)
            {
                request.OperationName = operationName;
            }

            PostAsync(request,  response, timeout);
        }
       
        /// <summary>
        /// Same steps as Query; the mutation text goes into the Query property because both kinds
        /// travel in the same request field.
        /// </summary>
        public void Mutation(string mutation, object variables, Action<GraphQLResponse > response, int timeout = 7,
            string operationName = null)
        {
            GraphQLRequest request = new GraphQLRequest()
            {
                Query = mutation
            };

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
            string postData = JsonConvert.SerializeObject(request, jsonSerializerSettings);
            // Put is used to attach the JSON string as the upload body; the method is then
            // switched to POST so that body is sent with a POST. The timeout is in seconds, 7 by
            // default.
            var www = UnityWebRequest.Put(endPoint.ToString(), postData);
            www.timeout = timeout;
            www.method = "POST";
            Request(www, response);
        }

        private void Request(UnityWebRequest www, Action<GraphQLResponse> response)
        {
            if (!isPublic)
            {
                // The delegate runs here and again for the header, so it is called twice per
                // request; a null delegate or null token calls the callback at once with a single
                // error and sends nothing.
                if (accessTokenDelegate?.Invoke() == null)
                {
                    response(new GraphQLResponse() { Errors = new GraphQLError[] { GraphQLError.FromString("Missing Cognito token") } });
                    return;
                }

                www.SetRequestHeader("Authorization", accessTokenDelegate());
            }

            // Runs when the request finishes; transport and HTTP status errors are logged and
            // passed on as one error, otherwise the body is parsed into a GraphQLResponse.
            www.SendWebRequest().completed += new Action<AsyncOperation>(op =>
            {
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.LogError(www.error);
                    response(new GraphQLResponse() { Errors = new GraphQLError[] { GraphQLError.FromString(www.error) } });
                }
                else
                {
                    try
                    {
                        response(JsonConvert.DeserializeObject<GraphQLResponse>(www.downloadHandler.text, jsonSerializerSettings));
                    }
                    catch (JsonReaderException e)
                    {
                        response(new GraphQLResponse() { Errors = new GraphQLError[] { GraphQLError.FromString(e.ToString()) } });
                    }
                }
            });
        }
    }

    public class GraphQLError
    {
        public string       Message { get; set; }
        public GraphQLLocation[] Locations { get; set; }

        public static GraphQLError FromString(string err)
        {
            return new GraphQLError() { Message = err };
        }

        public override string ToString()
        {
            string final = "Message: " + Message + "\n";

            if (Locations != null)
            {
                foreach (GraphQLLocation location in Locations)
                {
                    final += "Column: " + location.Column + ", Line: " + location.Line + "\n";
                }
            }

            return final;
        }
    }

    public class GraphQLLocation : IEquatable<GraphQLLocation>
    {

        public uint Column { get; set; }
        public uint Line { get; set; }

        public override int GetHashCode()
        {
            return Column.GetHashCode() ^ Line.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is GraphQLLocation location && Equals(location);
        }

        public bool Equals(GraphQLLocation other)
        {
            return Column.Equals(other.Column) && Line.Equals(other.Line);
        }

        public static bool operator ==(GraphQLLocation left, GraphQLLocation right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(GraphQLLocation left, GraphQLLocation right)
        {
            return !left.Equals(right);
        }
    }
    
    /// <summary>
    /// Body of every POST; only these three properties are serialized.
    /// </summary>
    class GraphQLRequest
    {
        public string Query { get; set; }
        public string OperationName { get; set; }
        public object Variables { get; set; }
    }

    public class GraphQLResponse
    {
        /// <summary>
        /// Declared dynamic, so Newtonsoft fills it with a JObject when the body's data is an
        /// object.
        /// </summary>
        public dynamic Data { get; set; }
        public dynamic extensions { get; set; }
        public GraphQLError[] Errors { get; set; }

        /// <summary>
        /// Looks the named field up on the JObject in Data and converts it with ToObject; a missing
        /// field makes GetValue return null, and calling ToObject on it then fails at run time.
        /// </summary>
        public Type GetDataFieldAs<Type>(string fieldName)
        {
            var field = Data.GetValue(fieldName);
            return (Type)field.ToObject<Type>();
        }
    }
}
