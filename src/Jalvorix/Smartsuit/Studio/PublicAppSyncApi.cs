using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class PublicAppSyncApi
    {
        private GraphQLClient graphQl;

        public PublicAppSyncApi(string domain)
        {
            graphQl = new GraphQLClient(domain,
                isPublic: true,
                accessTokenDelegate: null);
        }

        public void GetCurrentStudioVersion(Action<SemanticVersion> callback)
        {
            string platformString = "unknown";
#if UNITY_STANDALONE_OSX
            platformString = "osx";
#elif UNITY_STANDALONE_WIN
            platformString = "windows";
#endif

            var variables = new
            {
                platform = platformString
            };

            graphQl.Query(AppSyncSchema.Queries.GetCurrentStudioVersion, variables, (res) =>
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                }
                else
                {
                    try
                    {
                        JObject data = JObject.FromObject(res.Data);
                        callback(data["getCurrentStudioOSVersion"]?.ToObject<SemanticVersion>());
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        callback(null);
                    }
                }
            });
        }

        public void GetPasswordPolicy(Action<PasswordPolicy> callback)
        {
            graphQl.Query(AppSyncSchema.Queries.GetPasswordPolicy, new { }, (res) =>
            {
                if (res.Errors != null)
                {
                    Debug.LogError(res.Errors[0]);
                    callback(null);
                }
                else
                {
                    try
                    {
                        JObject data = JObject.FromObject(res.Data);
                        callback(data["getPasswordPolicy"]?.ToObject<PasswordPolicy>());
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        callback(null);
                    }
                }
            });
        }
    }
}
