/*
 * Resolves the environment settings once, at construction. It looks through the assembly's other
 * IMotionLibraryEnvironment classes for the one whose EnvironmentId matches the ID from
 * GenesisUtilities, and falls back to ProductionEnvironment if none matches. Every property then
 * forwards to that chosen instance, so callers depend only on this injected single instance rather
 * than on the concrete environment classes.
 */
using Jalvorix.MotionLibrary.Extensions;
using System;

using System.Reflection;

using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    [Injectable(Injectable.Type.SINGLE_INSTANCE, true)]
    internal class Env : IMotionLibraryEnvironment
    {
        /// <summary>
        /// The chosen environment. After the constructor it is never null, because of the
        /// production fallback.
        /// </summary>
        private IMotionLibraryEnvironment environment;

        public Env()
        {
            string envId = GenesisUtilities.GetEnvironment();

            foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
            {
                // Env itself implements the interface and is skipped here; instantiating it would
                // run this constructor again.
                if (type != GetType() && type.IsClass && type.GetInterfaces().Contains(typeof(IMotionLibraryEnvironment)))
                {
                    // Each candidate is built with its parameterless constructor only to read its
                    // ID; if several match, the last one scanned wins.
                    var env = (IMotionLibraryEnvironment)Activator.CreateInstance(type);
                    if (env.EnvironmentId == envId)
                    {
                        this.environment = env;
                    }
                }
            }
            Debug.Log("Environment worked? " + (environment != null));
            if (this.environment == null)
            {
                environment = new ProductionEnvironment();
            }
            Debug.Log("Environment worked? " + (environment != null));
        }

        /// <summary>
        /// Empty for this wrapper; the chosen environment's own ID is not exposed.
        /// </summary>
        public string EnvironmentId => "";

        /// <summary>
        /// Each string property here returns an empty string when the chosen environment returns
        /// null for that value.
        /// </summary>
        public string Domain => environment?.Domain ?? "";

        public string AlgoliaAppId => environment?.AlgoliaAppId ?? "";
        public string AlgoliaApiKey => environment?.AlgoliaApiKey ?? "";
        public string AlgoliaPrimaryIndex => environment?.AlgoliaPrimaryIndex ?? "";
        public string AlgoliaCreatedAscIndex => environment?.AlgoliaCreatedAscIndex ?? "";
        public string AlgoliaCreatedDescIndex => environment?.AlgoliaCreatedDescIndex ?? "";
        public string AlgoliaTitleAscIndex => environment?.AlgoliaTitleAscIndex ?? "";
        public string AlgoliaTitleDescIndex => environment?.AlgoliaTitleDescIndex ?? "";
        public string AlgoliaPriceAscIndex => environment?.AlgoliaPriceAscIndex ?? "";
        public string AlgoliaPriceDescIndex => environment?.AlgoliaPriceDescIndex ?? "";
        public string AlgoliaCategoryIndex => environment?.AlgoliaCategoryIndex ?? "";

        public string CognitoUserPoolId => environment?.CognitoUserPoolId ?? "";

        public string CognitoIdentityPoolId => environment?.CognitoIdentityPoolId ?? "";
        public string CognitoProvider => environment?.CognitoProvider ?? "";

        public string PinpointClientId => environment?.PinpointClientId ?? "";
        public string ClientId => environment?.ClientId ?? "";

        public string CheckOutUrl(string orderId) => environment?.CheckOutUrl(orderId) ?? "";
        public string CredentialsEndpoint => environment?.CredentialsEndpoint ?? "";
        public string CredentialsPayboxEndPoint => environment?.CredentialsPayboxEndPoint ?? "";
        public string CredentialsSecret => environment?.CredentialsSecret ?? "";
        public string CredentialsClientId => environment?.CredentialsClientId ?? "";

        public string AssetStoreSubscriptionUrl => environment?.AssetStoreSubscriptionUrl ?? "";
        public string AssetStorePluginUrl => environment?.AssetStorePluginUrl ?? "";
        public bool Valid => environment != null;

        public bool IsDev => environment?.IsDev ?? false;

        /// <summary>
        /// Unlike the other strings, the CDN addresses pass a null value through unchanged.
        /// </summary>
        public string CdnThumbnail => environment?.CdnThumbnail;
        public string CdnPreview => environment?.CdnPreview;
        public string CdnPublisherGfx => environment.CdnPublisherGfx;
    }
}
