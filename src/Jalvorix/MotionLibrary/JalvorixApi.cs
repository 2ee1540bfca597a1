/*
 * Wraps a callback-based GraphQL client and one plain HTTP registration endpoint in Task-returning
 * methods for a motion library backend, covering balances, entitlements, orders, asset downloads,
 * organizations, carts, checkout and user tickets. Most methods create a TaskCompletionSource,
 * send a query or mutation through the single GraphQLClient built from the constructor's domain,
 * and complete the task from the response callback. GraphQL errors usually fault the task with a
 * JalvorixApiException carrying the first error's message, while parse failures fault it with the
 * original exception. Authorization is read from the client's Cognito token, whereas the id token
 * is stored separately through AuthCognito.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

// ReSharper disable ConvertClosureToMethodGroup

namespace Jalvorix.MotionLibrary
{
    class JalvorixApi
    {
        /// <summary>
        /// Shared by every query and mutation below; its CognitoToken is also the sole source of
        /// the Authorized and Unauthorized flags.
        /// </summary>
        GraphQLClient              graphQl;
        /// <summary>
        /// Set by Register to true when the backend did not report UserAlreadyExists, and to false
        /// when it did.
        /// </summary>
        bool                       newUserRegistered = false;
        public        string       CognitoToken => graphQl.CognitoToken;
        /// <summary>
        /// Held apart from the client's token; AuthCognito is the only shown code that assigns it.
        /// </summary>
        public        string       CognitoIdToken { get; set; }
        /// <summary>
        /// Authorization depends only on the client having a non-null Cognito token, not on
        /// CognitoIdToken.
        /// </summary>
        public        bool         Authorized => graphQl.CognitoToken != null;   
        public        bool         Unauthorized => !Authorized;
        const         string       AmazonError_UserNotFound = "UserNotFoundException:";
        /// <summary>
        /// Ticket type values sent as the type field by CreateUserTicket; RefundType also changes
        /// which fields that method sends.
        /// </summary>
        const         string       AssetRequestType         = "REQUEST";
        const         string       BugReportType            = "BUG";
        const         string       RefundType               = "REFUND";
        public event  Action       NewCognitoToken;
        string        domain;

        /// <summary>
        /// The domain is kept for building the registration URL in Register and also handed to the
        /// GraphQL client, so both talk to hosts under the same domain.
        /// </summary>
        internal JalvorixApi(string domain)
        {
            this.domain = domain;
            graphQl     = new(this.domain);
        }

        // Registers the user if they haven't registered before
        internal Task Register(string accessToken)
        {
            var tcs  = new TaskCompletionSource<bool>();
            // Registration goes to a separate host under the domain, not through the GraphQL
            // client, so it needs the access token passed in rather than the stored Cognito token.
            var url  = $"https://uauth-reg.{domain}/register";
            var www  = UnityWebRequest.Post(url, new WWWForm());
            // UnityWebRequest.timeout is in seconds, so a request stalling longer than ten seconds
            // ends as a network error.
            www.timeout = 10;
            www.SetRequestHeader("Authorization", $"Bearer {accessToken}");
            // The handler runs once when the request finishes; the returned task stays pending
            // until then and completes from exactly one of the branches below.
            www.SendWebRequest().completed += operation =>
            {
                // The body is parsed before the error check; a response that is not JSON faults
                // the task.
                JObject      result;
                try
                {
                    result = JObject.Parse(www.downloadHandler.text);
                }
                catch (Exception error)
                {
                    MLDebug.LogError(www.error);
                    tcs.SetException(error);
                    return;
                }
                // A body without responseCode passes null to the code lookup, so the error code
                // reflects whatever that lookup returns for null.
                var errorCode = JalvorixApiException.ErrorCodeFromResponseCode(
                    result["responseCode"]?.ToObject<string>());

                // An HTTP or network failure whose body reports UserAlreadyExists skips this
                // branch and is treated as a success.
                if (www.isNetworkError || www.isHttpError)
                {
                    if (errorCode != JalvorixApiException.ErrorCode.UserAlreadyExists)
                    {
                        MLDebug.LogError(www.error);
                        MLDebug.LogError(www.responseCode);
                        tcs.SetException(new JalvorixApiException(errorCode));

                        return;
                    }
                }

                // For example, a failed request with UserAlreadyExists leaves the flag false but
                // still resolves the task, while a successful request with any other code sets it
                // true.
                newUserRegistered = errorCode != JalvorixApiException.ErrorCode.UserAlreadyExists;

                MLDebug.LogWarning(www.downloadHandler.text);
                tcs.SetResult(true);
            };

            return tcs.Task;
        }
        
        /// <summary>
        /// Only the session's idToken is used; the environment argument is not read here.
        /// </summary>
        internal void AuthCognito(UserSession session, IMotionLibraryEnvironment env)
        {
            Debug.Log("Setting cognito tokens");
            CognitoIdToken = session.idToken;
        }

        /// <summary>
        /// Resolves with the account balance as a non-negative number taken from the
        /// getAccountBalance field, or 0 when that field is missing.
        /// </summary>
        internal Task<float> GetAccountBalance()
        {
            var tcs = new TaskCompletionSource<float>();

            graphQl.Query(JalvorixSchema.Queries.GetAccountBalance, null, res =>
            {
                if (res.Errors != null)
                {
                    MLDebug.LogError(res.Errors[0]);
                    tcs.SetException(new JalvorixApiException(res.Errors[0].Message));
                    return;
                }

                try
                {
                    Debug.Log("Account balance returned: " + res.Data);
                    // A missing field yields 0 through the null-coalescing fallback rather than
                    // throwing.
                    var value = JObject.FromObject(res.Data)["getAccountBalance"]?.ToObject<float>() ?? 0;
                    // Positive values are clamped to 0 before taking the magnitude, so only
                    // negative balances produce a non-zero result.
                    if (value > 0)
                    {
                        value = 0;
                    }

                    // Worked example: a returned -12.5 resolves as 12.5, a returned 3 resolves as
                    // 0.
                    tcs.SetResult(Mathf.Abs(value));
                }
                catch (Exception error)
                {
                    tcs.SetException(error);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Same rule as GetAccountBalance, but the query is scoped by team_id and reads
        /// getTeamAccountBalance.
        /// </summary>
        internal Task<float> GetTeamBalance(string teamId)
        {
            var tcs = new TaskCompletionSource<float>();

            graphQl.Query(JalvorixSchema.Queries.GetTeamAccountBalance, new
            {
                team_id = teamId
            }, res =>
            {
                if (res.Errors != null)
                {
                    MLDebug.LogError(res.Errors[0]);
                    tcs.SetException(new JalvorixApiException(res.Errors[0].Message));
                    return;
                }

                try
                {
                    Debug.Log("Account balance returned: " + res.Data);
                    var value = JObject.FromObject(res.Data)["getTeamAccountBalance"]?.ToObject<float>() ?? 0;
                    if (value > 0)
                    {
                        value = 0;
                    }

                    tcs.SetResult(Mathf.Abs(value));
                }
                catch (Exception error)
                {
                    tcs.SetException(error);
                }
            });
            
            return tcs.Task;
        }

        /// <summary>
        /// Builds a ClipEntitlement from each element of listItemEntitlements; any exception while
        /// reading the data faults the task.
        /// </summary>
        internal Task<IEnumerable<ClipEntitlement>> GetEntitlements()
        {
            var tcs = new TaskCompletionSource<IEnumerable<ClipEntitlement>>();

            graphQl.Query(JalvorixSchema.Queries.ListEntitlments, null, res =>
            {
                if (res.Errors != null)
                {
                    MLDebug.LogError(res.Errors[0]);
                    tcs.SetException(new JalvorixApiException(res.Errors[0].Message));
                    return;
                }

                try
                {
                    Debug.Log("Account balance returned: " + res.Data);
                    JObject obj               = JObject.FromObject(res.Data);
                    // Indexes res.Data directly, so a missing listItemEntitlements field fails
                    // inside JArray.FromObject and is caught below.
                    JArray  entitlementObject = JArray.FromObject(res.Data["listItemEntitlements"]);

                    List<ClipEntitlement> entitlements = new();
                    
                    foreach (var entitlement in entitlementObject)
                    {
                        // Elements with no child values, such as empty objects, are skipped
                        // instead of being passed to the ClipEntitlement constructor.
                        if (entitlement.HasValues)
                        {
                            entitlements.Add(new ClipEntitlement((JObject)entitlement));
                        }
                    }
                    
                    tcs.SetResult(entitlements);
                }
                catch (Exception error)
                {
                    tcs.SetException(error);
                }
            });

            return tcs.Task;

        }

        /// <summary>
        /// Team counterpart of GetEntitlements, sending team_id and reading
        /// listTeamItemEntitlements with the same skipping of empty elements.
        /// </summary>
        internal Task<IEnumerable<ClipEntitlement>> GetTeamEntitlments(string teamId)
        {
            var tcs = new TaskCompletionSource<IEnumerable<ClipEntitlement>>();

            graphQl.Query(JalvorixSchema.Queries.ListTeamEntitlments, new
            {
                team_id = teamId
            }, res =>
            {
                if (res.Errors != null)
                {
                    MLDebug.LogError(res.Errors[0]);
                    tcs.SetException(new JalvorixApiException(res.Errors[0].Message));
                    return;
                }

                try
                {
                    Debug.Log("Account balance returned: " + res.Data);
                    JObject obj               = JObject.FromObject(res.Data);
                    JArray  entitlementObject = JArray.FromObject(res.Data["listTeamItemEntitlements"]);
                    
                    List<ClipEntitlement> entitlements = new();
                    
                    foreach (var entitlement in entitlementObject)
                    {
                        if (entitlement.HasValues)
                        {
                            entitlements.Add(new ClipEntitlement((JObject)entitlement));
                        }
                    }
                    
                    tcs.SetResult(entitlements);
                }
                catch (Exception error)
                {
                    tcs.SetException(error);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Orders arrive nested as listOrders.items; each non-empty element becomes a ClipOrder
        /// built with false as its second argument.
        /// </summary>
        internal Task<IEnumerable<ClipOrder>> GetOrders()
        {
            var tcs = new TaskCompletionSource<IEnumerable<ClipOrder>>();

            graphQl.Query(JalvorixSchema.Queries.ListOrders, null, res =>
            {
                if (res.Errors != null)
                {
                    MLDebug.LogError(res.Errors[0]);
                    tcs.SetException(new JalvorixApiException(res.Errors[0].Message));
                    return;
                }

                try
                {
                    Debug.Log("Orders returned: " + res.Data);
                    JObject obj               = JObject.FromObject(res.Data);

                    // A missing listOrders or items node throws here, and the catch below turns
                    // that into a faulted task.
                    var jsonArray = JArray.FromObject(obj["listOrders"]["items"]); 
                    List<ClipOrder> orders = new();
                    
                    foreach (var order in jsonArray)
                    {
                        if (order.HasValues)
                        {
                            orders.Add(new ClipOrder((JObject)order, false));
                        }
                    }
                    
                    tcs.SetResult(orders);
                }
                catch (Exception error)
                {
                    tcs.SetException(error);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Team counterpart of GetOrders, sending team_id and reading listTeamOrders.items with the
        /// same per-element rules.
        /// </summary>
        internal Task<IEnumerable<ClipOrder>> GetTeamOrders(string teamId)
        {
            var tcs = new TaskCompletionSource<IEnumerable<ClipOrder>>();

            graphQl.Query(JalvorixSchema.Queries.ListTeamOrders, new
            {
                team_id = teamId
            }, res =>
            {
                if (res.Errors != null)
                {
                    MLDebug.LogError(res.Errors[0]);
                    tcs.SetException(new JalvorixApiException(res.Errors[0].Message));
                    return;
                }

                try
                {
                    Debug.Log("TeamOrders returned: " + res.Data);
                    JObject obj               = JObject.FromObject(res.Data);

                    var jsonArray = JArray.FromObject(obj["listTeamOrders"]["items"]); 
                    List<ClipOrder> orders = new();
                    
                    foreach (var order in jsonArray)
                    {
                        if (order.HasValues)
                        {
                            orders.Add(new ClipOrder((JObject)order, false));
                        }
                    }
                    
                    tcs.SetResult(orders);
                }
                catch (Exception error)
                {
                    tcs.SetException(error);
                }
            });

            return tcs.Task;
        }

        /// <summary>
        /// Resolves with the string in downloadMotionAsset, or null when that field is absent,
        /// sending the id under the variable name itemId.
        /// </summary>
        internal Task<string> DownloadUserMotionAsset(string itemId)
        {
            var tcs    = new TaskCompletionSource<string>();
            
            try
            {
                graphQl.Query(JalvorixSchema.Queries.DownloadFreeMotionAsset, new
                {
                    itemId
                }, res =>
                {
                    if (res.Errors != null)
                    {
                        MLDebug.LogError(res.Errors[0]);
                        tcs.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }
                    
                    try
                    {
                        var json = JObject.FromObject(res.Data);
                        Debug.Log("Received downloadusermotionasset: " + res.Data);

                        // The null-conditional makes a missing field resolve the task with null
                        // rather than fault it, so callers must check for null.
                        tcs.SetResult(json["downloadMotionAsset"]?.ToObject<string>());
                    }
                    catch (Exception error)
                    {
                        tcs.SetException(error);
                    }
                });
            }
            catch (Exception e)
            {
            }

            return tcs.Task;
        }

        /// <summary>
        /// Team variant of the asset download: the item id is sent as id alongside team_id, and the
        /// string comes from downloadTeamMotionAsset, null when absent.
        /// </summary>
        internal Task<string> DownloadTeamMotionAsset(string itemId, string teamId)
        {
            var tcs    = new TaskCompletionSource<string>();
            
            try
            {
                graphQl.Query(JalvorixSchema.Queries.DownloadMotionAssetTeam, new
                {
                    id = itemId,
                    team_id = teamId
                }, res =>
                {
                    if (res.Errors != null)
                    {
                        MLDebug.LogError(res.Errors[0]);
                        tcs.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }
                    
                    try
                    {
                        var json = JObject.FromObject(res.Data);
                        Debug.Log("Received downloadTeamMotionAsset: " + res.Data);

                        tcs.SetResult(json["downloadTeamMotionAsset"]?.ToObject<string>());
                    }
                    catch (Exception error)
                    {
                        tcs.SetException(error);
                    }
                });
            }
            catch (Exception e)
            {
            }

            return tcs.Task;
        }


        /// <summary>
        /// Fetches the clips for a batch of ids; the value passed after the callback grows with the
        /// batch, 7 plus one per ten ids up to 3, so 25 ids give 9 and 40 or more give 10.
        /// </summary>
        internal Task<List<MotionLibraryClip>> GetMotionAssets(string[] ids)
        {
            var promise = new TaskCompletionSource<List<MotionLibraryClip>>();

            graphQl.Query(JalvorixSchema.Queries.GetMotionAssets, new
            {
                ids
            }, res =>
                {
                    if (res.Errors != null)
                    {
                        // An errors array that is present but empty still faults the task, using
                        // the fallback message.
                        var message = (res.Errors.Length > 0) ? res.Errors[0].Message : "Unknown Error";
                        promise.SetException(
                            new JalvorixApiException(JalvorixApiException.ErrorCode.UnknownError, message));

                        return;
                    }

                    // Unlike most methods here, parsing is not wrapped in a try block inside this
                    // callback.
                    JArray motionLibraryItems = JArray.FromObject(res.Data["getMotionAssets"]);

                    List<MotionLibraryClip> clips = new();
                    
                    foreach (var motionLibraryItem in motionLibraryItems)
                    {
                        // Empty elements are skipped; each other element becomes a
                        // MotionLibraryClip built with false as its second argument.
                        if (motionLibraryItem.HasValues)
                        {
                            clips.Add(new MotionLibraryClip((JObject)motionLibraryItem, false));
                        }
                    }

                    promise.SetResult(clips);
                },
                7 + Math.Min(3, ids.Length / 10));

            return promise.Task;
        }

        /// <summary>
        /// Resolves with one MotionLibraryOrganization per entry of listOrganizations, sending an
        /// empty variables object.
        /// </summary>
        internal Task<IEnumerable<MotionLibraryOrganization>> ListOrganizations()
        {
            Debug.Log("Listing organizations2!");
            var promise = new TaskCompletionSource<IEnumerable<MotionLibraryOrganization>>();
            
            graphQl.Query(JalvorixSchema.Queries.ListOrganizations2, new
                {
                }, res =>
                {
                    Debug.Log("Something returned...");
                    if (res.Errors != null)
                    {

                        // Every GraphQL error is logged, but the task is faulted with one generic
                        // UnityException rather than any of those messages.
                        foreach (var error in res.Errors)
                        {
                            MLDebug.LogError(error);
                        }
                        
                        promise.SetException(
                            new UnityException("Failed to get organizations"));

                        return;
                    }

                    try
                    {
                        // The data is read as dynamic, so iteration and the choice of
                        // MotionLibraryOrganization constructor are resolved at runtime from the
                        // actual element type.
                        dynamic organizationsData = res.Data["listOrganizations"];
                        
                        List<MotionLibraryOrganization> organizations = new();

                        foreach (var data in organizationsData)
                        {
                            organizations.Add(new MotionLibraryOrganization(data));
                        }
                        
                        promise.SetResult(organizations);
                    }
                    catch (Exception e)
                    {
                        MLDebug.LogException(e);
                        promise.SetException(e);
                    }
                });
            
            return promise.Task;
        }
        
        /// <summary>
        /// Resolves with the active cart's id and its item lines; the value passed after the
        /// callback is 15, as in the other cart calls.
        /// </summary>
        internal Task<(string, IEnumerable<CartItem>)> GetActiveCart()
        {
            var promise = new TaskCompletionSource<(string, IEnumerable<CartItem>)>();

            try
            {
                graphQl.Query(JalvorixSchema.Queries.GetActiveCart, null, res =>
                {
                    // The pattern matches only a non-null, non-empty errors array, so an empty
                    // array falls through to reading the data.
                    if (res.Errors is { Length: > 0 })
                    {
                        MLDebug.LogError(res.Errors[0]);
                        promise.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }

                    try
                    {
                        MLDebug.LogWarning("Data: " + res.Data);

                        var json   = res.GetDataFieldAs<JObject>("getActiveCart");
                        var cartId = json["cart_id"].ToObject<string>();
                        
                        promise.SetResult((cartId, ConvertToCartItems(json)));
                    }
                    catch (Exception e)
                    {
                        // Any failure reading the cart, including a missing getActiveCart, cart_id
                        // or item_lines field, resolves with a null id and an empty list instead
                        // of faulting.
                        promise.SetResult((null, new List<CartItem>()));
                    }
                }, 15);
            }
            catch (Exception error)
            {
                // Catches exceptions thrown synchronously while sending the query; failures inside
                // the callback are handled there.
                promise.SetException(error);
            }

            return promise.Task;
        }
        
        /// <summary>
        /// Resolves with the cart_id of the cart created by the createCart mutation; reading the
        /// response is not wrapped in a try block inside the callback.
        /// </summary>
        internal Task<string> CreateCart()
        {
            var promise = new TaskCompletionSource<string>();

            try
            {
                graphQl.Mutation(JalvorixSchema.Mutations.CreateCart, null, res =>
                {
                    if (res.Errors is { Length: > 0 })
                    {
                        MLDebug.LogError(res.Errors[0]);
                        promise.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }
                    
                    MLDebug.LogWarning("Data: " + res.Data);

                    var json   = res.GetDataFieldAs<JObject>("createCart");
                    var cartId = json["cart_id"].ToObject<string>();

                    promise.SetResult(cartId);
                }, 15);
            }
            catch (Exception error)
            {
                promise.SetException(error);
            }

            return promise.Task;
        }
        
        /// <summary>
        /// Adds a product to the cart under a team and resolves with the cart's item lines as
        /// returned in addTeamCartItem.
        /// </summary>
        internal Task<IEnumerable<CartItem>> AddItemToCart(string cartId, string productId, string teamId)
        {
            var promise = new TaskCompletionSource<IEnumerable<CartItem>>();

            try
            {
                graphQl.Mutation(JalvorixSchema.Mutations.AddTeamCartItem, new
                {
                    cart_id = cartId,
                    product_id = productId,
                    team_id = teamId
                }, res =>
                {
                    if (res.Errors is { Length: > 0 })
                    {
                        MLDebug.LogError(res.Errors[0]);
                        promise.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }
                    
                    MLDebug.LogWarning("Data: " + res.Data);

                    var json  = res.GetDataFieldAs<JObject>("addTeamCartItem");
                    promise.SetResult(ConvertToCartItems(json));
                }, 15);
            }
            catch (Exception error)
            {
                promise.SetException(error);
            }

            return promise.Task;
        }

        /// <summary>
        /// Removes a product from the cart and resolves with the item lines returned in
        /// removeCartItem.
        /// </summary>
        internal Task<IEnumerable<CartItem>> RemoveItemFromCart(string cartId, string productId)
        {
            var promise = new TaskCompletionSource<IEnumerable<CartItem>>();

            try
            {
                graphQl.Mutation(JalvorixSchema.Mutations.RemoveCartItem, new
                {
                    cart_id = cartId,
                    product_id = productId
                }, res =>
                {
                    if (res.Errors is { Length: > 0 })
                    {
                        MLDebug.LogError(res.Errors[0]);
                        promise.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }
                    
                    MLDebug.LogWarning("Data: " + res.Data);

                    var json  = res.GetDataFieldAs<JObject>("removeCartItem");
                    promise.SetResult(ConvertToCartItems(json));
                }, 15);
            }
            catch (Exception error)
            {
                promise.SetException(error);
            }

            return promise.Task;
        }

        /// <summary>
        /// Shared by every cart method to turn the item_lines array into CartItem objects; a
        /// missing item_lines field throws, which only GetActiveCart catches.
        /// </summary>
        IEnumerable<CartItem> ConvertToCartItems(JObject json)
        {
            var itemLines = json["item_lines"].ToObject<List<JObject>>();

            List<CartItem> items = new();

            foreach (var itemLine in itemLines)
            {
                // Null entries in item_lines are skipped, so the returned list can be shorter than
                // the array.
                if (itemLine is not null)
                {
                    items.Add(new CartItem(itemLine));
                }
            }

            return items;
        }

        /// <summary>
        /// Clears the cart and resolves with the item lines returned by emptyCart, normally an
        /// empty list.
        /// </summary>
        internal Task<IEnumerable<CartItem>> EmptyCart(string cartId)
        {
            var promise = new TaskCompletionSource<IEnumerable<CartItem>>();

            try
            {
                graphQl.Mutation(JalvorixSchema.Mutations.EmptyCart, new
                {
                    cart_id = cartId
                }, res =>
                {
                    if (res.Errors is { Length: > 0 })
                    {
                        MLDebug.LogError(res.Errors[0]);
                        promise.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }
                    
                    MLDebug.LogWarning("Data: " + res.Data);

                    var json  = res.GetDataFieldAs<JObject>("emptyCart");
                    promise.SetResult(ConvertToCartItems(json));
                }, 15);
            }
            catch (Exception error)
            {
                promise.SetException(error);
            }

            return promise.Task;
        }

        /// <summary>
        /// Checks out the cart for the individual user and resolves with the order_id read from the
        /// response field named here.
        /// </summary>
        internal Task<string> CheckoutCartIndividual(string cartId)
        {
            var promise = new TaskCompletionSource<string>();

            try
            {
                graphQl.Mutation(JalvorixSchema.Mutations.CheckoutIndividual, new
                {
                    cart_id = cartId
                }, res =>
                {
                    if (res.Errors is { Length: > 0 })
                    {
                        MLDebug.LogError(res.Errors[0]);
                        promise.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }
                    
                    MLDebug.LogWarning("Data: " + res.Data);

                    var json  = res.GetDataFieldAs<JObject>("checkoutTeamCart");
                    var orderId = json["order_id"].ToObject<string>();
                    
                    promise.SetResult(orderId);
                }, 15);
            }
            catch (Exception error)
            {
                promise.SetException(error);
            }

            return promise.Task;
        }
        
        /// <summary>
        /// Checks out the cart for a team and resolves with the order_id from checkoutTeamCart.
        /// </summary>
        internal Task<string> CheckoutCartTeam(string teamId, string cartId)
        {
            var promise = new TaskCompletionSource<string>();

            try
            {
                graphQl.Mutation(JalvorixSchema.Mutations.CheckoutTeam, new
                {
                    team_id = teamId,
                    cart_id = cartId
                }, res =>
                {
                    if (res.Errors is { Length: > 0 })
                    {
                        MLDebug.LogError(res.Errors[0]);
                        promise.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }
                    
                    MLDebug.LogWarning("Data: " + res.Data);

                    var json  = res.GetDataFieldAs<JObject>("checkoutTeamCart");
                    var orderId = json["order_id"].ToObject<string>();
                    
                    promise.SetResult(orderId);
                }, 15);
            }
            catch (Exception error)
            {
                promise.SetException(error);
            }

            return promise.Task;
        }

        /// <summary>
        /// Sends one user ticket and resolves with the new ticket's id, or null when
        /// createUserTicket or its id is absent.
        /// </summary>
        private Task<string> CreateUserTicket(string type, string title, string orderId, string description)
        {
            var tcs = new TaskCompletionSource<string>();
            
            try
            {
                
                // The callback is built first so the mutation below can be sent with whichever
                // field set the ticket type selects.
                Action<GraphQLResponse> cb = (res) =>
                {
                    if (res.Errors != null )
                    {
                        MLDebug.LogError(res.Errors[0]);
                        tcs.SetException(new JalvorixApiException(res.Errors[0].Message));
                        return;
                    }

                    try
                    {
                        var json = JObject.FromObject(res.Data);
                        tcs.SetResult(json["createUserTicket"]?["id"]?.ToObject<string>());
                    }
                    catch (Exception error)
                    {
                        tcs.SetException(error);
                    }
                };

                // Declared dynamic because the two branches build anonymous objects of different
                // shapes that share no static type.
                dynamic fields;

                // Refund tickets carry the order id and omit the title; every other type sends a
                // title and no order id.
                if (type == RefundType)
                {
                    fields = new
                    {
                        type,
                        order_id = orderId,
                        description,
                    };
                }
                else
                {
                    fields = new
                    {
                        type,
                        title,
                        description,
                    };
                }
                
                // Exceptions thrown while sending are caught below and fault the same task the
                // callback would otherwise complete.
                graphQl.Mutation(JalvorixSchema.Mutations.CreateUserTicket, fields, cb);
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }

            return tcs.Task;
        }
    }
}
