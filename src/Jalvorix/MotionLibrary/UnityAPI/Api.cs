/*
 * Client for an HTTP API based at the environment's CredentialsEndpoint. It covers the OAuth2
 * token exchange, session tokens for checkout, and lookups for profiles, merchant data and tokens.
 * Every request goes through Req, which builds a UnityWebRequest, adds a Bearer header from
 * Credentials.AccessToken when asked, and passes a JsonResult to a callback when the request
 * completes. Public methods wrap that JsonResult in a typed Result<T> and either hand it to a
 * callback or complete a TaskCompletionSource. Credentials holds the codes these calls read, and
 * Logger receives errors and verbose output.
 */
using System;
using Newtonsoft.Json.Linq;
using Jalvorix.MotionLibrary.UnityAPI.Models;
using UnityEngine;
using UnityEngine.Networking;

namespace Jalvorix.MotionLibrary.UnityAPI {
    internal class Api {

        /// <summary>
        /// Non-generic pairing of a model with an error message. The Result&lt;T&gt; used by the
        /// methods in this class is a different type: because this struct takes no type argument,
        /// it resolves to the generic one in the Models namespace.
        /// </summary>
        internal struct Result {
            public IGenesisModel data;
            public string error;

            public Result(IGenesisModel data, string error) {
                this.data = data;
                this.error = error;
            }
        }
        
        // Auth
        internal void AuthWithUnity(Action<string> callback){
		}
		
        internal System.Threading.Tasks.Task<string> AuthWithUnity() {
            System.Threading.Tasks.TaskCompletionSource<string> src = new System.Threading.Tasks.TaskCompletionSource<string>();
            return src.Task;
        }

        /// <summary>
        /// Exchanges Credentials.AuthCode for an access token by posting an authorization_code
        /// grant as a form, with no Bearer header. The task faults if the auth code is missing, if
        /// building the request throws, or if the response carries an error; otherwise it completes
        /// with a Result&lt;AccessToken&gt;. The token is not stored in Credentials here.
        /// </summary>
        internal System.Threading.Tasks.Task<Result<AccessToken>> GetAccessToken() {
            System.Threading.Tasks.TaskCompletionSource<Result<AccessToken>> tcs = new System.Threading.Tasks.TaskCompletionSource<Result<AccessToken>>();

            try {
                if (Credentials.AuthCode == null) {
                    tcs.SetException(new Exception("Missing Api.Credentials.AuthCode"));
                    return tcs.Task;
                }

                WWWForm form = new WWWForm();
                form.AddField("grant_type", "authorization_code");
                form.AddField("code", Credentials.AuthCode);
                form.AddField("client_id", env.ClientId);
                form.AddField("client_secret", env.CredentialsSecret);

                Post("/v1/oauth2/token", form, false, (JsonResult response) => {
                    if (response.error != null) {
                        tcs.SetException(new Exception(response.error));
                        return;
                    }

                    // Unless the response holds an "items" or "results" array, Result<T> maps the
                    // whole object onto AccessToken's fields.
                    tcs.SetResult(new Result<AccessToken>(response));
                });
                
            }
            catch (Exception e) {
                tcs.SetException(e);
            }
            
            return tcs.Task;
        }

        /// <summary>
        /// Requests a session token by posting JSON that holds the access token, the client id and
        /// a checkout redirect carrying orderId. The access token goes in the body, not in a Bearer
        /// header. A missing access token is reported through the callback and no request is made.
        /// </summary>
        internal void GetSessionToken(string orderId, Action<Result<SessionToken>> callback) {
            if (Credentials.AccessToken == null) {
                callback(new Result<SessionToken>(JsonResult.FromError("Missing Api.Credentials.AccessToken")));
                return;
            }

            JObject json = new JObject{
                {"access_token", Credentials.AccessToken},
                {"client_id", env.ClientId},
                {"redirect_uri", $"{env.CredentialsPayboxEndPoint}/jalvorix/checkout?orderId={orderId}"},
            };
            
            // Passing the JSON makes Req send a raw UTF-8 JSON body, so the null form is never
            // used.
            Post("/v1/oauth2/session_token", null, false, (JsonResult data) => {
                callback(new Result<SessionToken>(data));
            }, json);
        }

        /// <summary>
        /// Opens the authorize page for sessionToken with Application.OpenURL; nothing is returned,
        /// and the page's outcome is not observed here.
        /// </summary>
        internal void CheckoutSession( string sessionToken) {
            Application.OpenURL( $"{env.CredentialsEndpoint}/v1/oauth2/session_token/authorize?token={sessionToken}");
        }

        public Credentials Credentials { get; }
        public Logger Logger { get; }

        
        private IMotionLibraryEnvironment _env;

        /// <summary>
        /// When the constructor was given null, resolves IMotionLibraryEnvironment through
        /// DependencyInitializer on first use and caches it in _env.
        /// </summary>
        private IMotionLibraryEnvironment env {
            get {
                _env = _env ?? (IMotionLibraryEnvironment) DependencyInitializer.Get(typeof(IMotionLibraryEnvironment));
                return _env;
            }
        }
        
        public Api( IMotionLibraryEnvironment env) {
            _env = env;

            Logger = new Logger();
            Credentials = new Credentials();
        }

        /// <summary>
        /// The callback receives a Result&lt;Profile&gt;; on failure its error is set and its data
        /// stays empty.
        /// </summary>
        public void GetPublicProfile(string userId, Action<Result<Profile>> callback) {
            Get($"/v1/users/{userId}/public-profile?includeName=true", true, (JsonResult data) => {
                callback(new Result<Profile>(data));
            });
        }
        
        /// <summary>
        /// A failed request faults the task. An organization list that arrives as an "items" or
        /// "results" array lands in dataAsList, not in data.
        /// </summary>
        public System.Threading.Tasks.Task<Result<Organization>> GetOrganizations() {

            System.Threading.Tasks.TaskCompletionSource<Result<Organization>> tcs = new System.Threading.Tasks.TaskCompletionSource<Result<Organization>>();

            Get("/v1/merchant/list/org", true, (JsonResult res) => {
                if (res.error != null) {
                    tcs.SetException(new Exception(res.error));
                    return;
                }

				tcs.SetResult(new Result<Organization>(res));
            });

			return tcs.Task;
        }
        
        public System.Threading.Tasks.Task<Result<Membership>> GetMemberships() {

            System.Threading.Tasks.TaskCompletionSource<Result<Membership>> tcs = new System.Threading.Tasks.TaskCompletionSource<Result<Membership>>();

            Get("/v1/merchant/list/membership", true, (JsonResult res) => {
                if (res.error != null) {
                    tcs.SetException(new Exception(res.error));
                    return;
                }

                tcs.SetResult(new Result<Membership>(res));
            });

            return tcs.Task;
        }

        /// <summary>
        /// count defaults to int.MaxValue, asking for every entitlement from start. Unlike
        /// GetOrganizations, an error response does not fault the task: it completes normally with
        /// Result.error set. Only an exception while building the Result&lt;T&gt; faults it.
        /// </summary>
        public System.Threading.Tasks.Task<Result<Entitlement>> GetMerchantEntitlements(long orgId, int start = 0,
            int count = int.MaxValue) {
            
            System.Threading.Tasks.TaskCompletionSource<Result<Entitlement>> tcs =
                new System.Threading.Tasks.TaskCompletionSource<Result<Entitlement>>();

            Get(
                $"/v1/merchant/list/entitlement?orgId={orgId}&start={start}&count={count}", 
                true, (JsonResult data) => {
                    try {
                        Result<Entitlement> entitlements = new Result<Entitlement>(data);
                        tcs.SetResult(entitlements);
                    }
                    catch (Exception e) {
                        tcs.SetException(e);
                    }
                });

            return tcs.Task;
        }

        /// <summary>
        /// Follows the same completion pattern as GetMerchantEntitlements, with a default page size
        /// of 20.
        /// </summary>
        public System.Threading.Tasks.Task<Result<Models.Order>> GetMerchantOrders(long orgId, int start = 0, int count = 20) {
            
            System.Threading.Tasks.TaskCompletionSource<Result<Models.Order>> tcs =
                new System.Threading.Tasks.TaskCompletionSource<Result<Models.Order>>();

            Get(
                $"/v1/merchant/list/order?orgId={orgId}&start={start}&count={count}", 
                true, (JsonResult data) => {
                    try {
                        Result<Models.Order> orders = new Result<Models.Order>(data);
                        tcs.SetResult(orders);
                    }
                    catch (Exception e) {
                        tcs.SetException(e);
                    }
                });

            return tcs.Task;
        }

        /// <summary>
        /// Callback-based, like GetPublicProfile; errors arrive in Result.error and are not thrown.
        /// </summary>
        public void GetSubscriptionInvoices(long orgId, Action<Result<Invoice>> callback) {
            Get($"/v1/merchant/list/subscription-invoice?orgId={orgId}", true, (JsonResult data) => {
                callback(new Result<Invoice>(data));
            });
        }
        
        /// <summary>
        /// The token travels as a query parameter and no Bearer header is requested, so this call
        /// does not depend on Credentials holding a token.
        /// </summary>
        public void GetTokenInfo(string accessToken, Action<Result<TokenInfo>> callback) {
            Get($"/v1/oauth2/tokeninfo?access_token={accessToken}", false, (JsonResult data) => {
                callback(new Result<TokenInfo>(data));
            });
        }

        /// <summary>
        /// When jsonContent is given, Req uses it in place of form.
        /// </summary>
        private void Post(string route, WWWForm form, bool authBearer, Action<JsonResult> callback, JObject jsonContent = null) {
            
            Req(route,"POST", form, authBearer, callback, jsonContent);
            
        }
        
        private void Get(string route, bool authBearer, Action<JsonResult> callback) {
            Req(route,"GET", null, authBearer, callback);
        }

        /// <summary>
        /// Builds the request for the verb, attaches auth, and reports asynchronously from the
        /// operation's completed event. The callback receives either an error JsonResult (network
        /// or HTTP failure) or the parsed body. An unsupported verb or a missing token calls back
        /// straight away, before anything is sent.
        /// </summary>
        private void Req(string route, string method, WWWForm form, bool authBearer, Action<JsonResult> callback, JObject jsonContent = null) {
            UnityWebRequest www;
            string url = env.CredentialsEndpoint + route;
            if (method == "POST") {
                if (jsonContent != null) {
                    // JSON bodies are assembled by hand so the Content-Type can be
                    // application/json and the bytes sent raw; UnityWebRequest.Post in the other
                    // branch sends form data.
                    www = new UnityWebRequest(url, method);
                    www.downloadHandler = new DownloadHandlerBuffer();
                    www.SetRequestHeader("Content-Type", "application/json");
                    byte[] bytes = new System.Text.UTF8Encoding().GetBytes(jsonContent.ToString());
                    www.uploadHandler = new UploadHandlerRaw(bytes);
                } else {
                    www = UnityWebRequest.Post(url, form);
                }
            } else if (method == "GET") {
                www = UnityWebRequest.Get(url);
            } else {
                callback(JsonResult.FromError("Internal: Unsupported HttpVerb: " + method));
                return;
            }

            // Checked only when authBearer is true; a null token ends the call with an error
            // callback and the request is not sent.
            if (authBearer) {
                if (Credentials.AccessToken == null) {
                    Logger.Error($"Missing Api.Credentials.AccessToken");
                    callback(JsonResult.FromError("Missing Api.Credentials.AccessToken"));
                    return;
                }

                www.SetRequestHeader("Authorization", "Bearer " + Credentials.AccessToken);
            }
            
            // Timeout is in seconds, so a request running longer than 7 s fails and is reported
            // through the error branch below.
            www.timeout = 7;
            www.SendWebRequest().completed += (op) => {
                if (www.isNetworkError || www.isHttpError) {
                    Logger.LogWWWError(www);
                    callback(JsonResult.FromError(www.error));
                    return;
                }
                
                // Responses on /oauth2/ routes are logged by route only, so token bodies are not
                // written to the verbose log; other bodies are logged in full.
                if (route.Contains("/oauth2/")) Logger.Verbose(route + ": response received");
                else Logger.Verbose(www.downloadHandler.text);
                // A body that is neither a JSON object nor an array reaches the callback as the
                // error "JsonReaderException" and does not throw.
                callback(JsonResult.Parse(www.downloadHandler.text));
            };
            
        }

    }
}
