/*
 * Supplies the fixed production configuration that IMotionLibraryEnvironment requires: the GraphQL
 * gateway, search application and index names, a checkout link builder, identity and analytics
 * pool identifiers, credential endpoints, asset store pages and CDN hosts. Each member is a
 * constant or is built from a constant and its argument, so nothing depends on runtime state.
 * Valid is true and IsDev is false.
 */
namespace Jalvorix.MotionLibrary
{
    internal class ProductionEnvironment : IMotionLibraryEnvironment
    {
        public string EnvironmentId => "production";

        public string Domain => "https://gateway.example/graphql";
        
        public string AlgoliaAppId => "<ALGOLIA_APP_ID>";
        /// <summary>
        /// The asset index names share one base and differ only by a sort suffix (created, title or
        /// price, ascending or descending) followed by the production tag.
        /// </summary>
        public string AlgoliaCategoryIndex => $"motion-categories_production";
        public string AlgoliaApiKey => "<ALGOLIA_API_KEY>";
        public string AlgoliaPrimaryIndex => $"motion-assets-maya_production";
        public string AlgoliaCreatedAscIndex => $"motion-assets-maya__created-asc_production";
        public string AlgoliaCreatedDescIndex => $"motion-assets-maya__created-desc_production";
        public string AlgoliaTitleAscIndex => $"motion-assets-maya__title-asc_production";
        public string AlgoliaTitleDescIndex => $"motion-assets-maya__title-desc_production";
        public string AlgoliaPriceAscIndex => $"motion-assets-maya__price-asc_production";
        public string AlgoliaPriceDescIndex => $"motion-assets-maya__price-desc_production";

        
        /// <summary>
        /// The order id is inserted into the query string as is, without URL encoding.
        /// </summary>
        public string CheckOutUrl(string orderId)
        {
            return $"https://pay.unity.com/jalvorix/checkout?orderId={orderId}";
        }

       
        public string CognitoUserPoolId => "<COGNITO_USER_POOL_ID>";
        public string CognitoIdentityPoolId => "<COGNITO_IDENTITY_POOL_ID>";
        public string CognitoProvider => "cognito-idp.us-east-1.amazonaws.com/<COGNITO_PROVIDER_POOL_ID>";
        public string PinpointClientId => "<PINPOINT_CLIENT_ID>";

        public string ClientId => "jalvorix";
        
        public string CredentialsClientId => "<CREDENTIALS_CLIENT_ID>";
        public string CredentialsEndpoint => "https://api.unity.com";
        public string CredentialsPayboxEndPoint => "https://pay.unity.com";
        public string CredentialsSecret => "<CREDENTIALS_SECRET>";
        public string AssetStoreSubscriptionUrl => "https://assetstore.unity.com/subscriptions/motion-library";
        public string AssetStorePluginUrl => "https://assetstore.unity.com/motion-library";

        public bool Valid { get; } = true;
        public bool IsDev { get; } = false;

        /// <summary>
        /// All three CDN hosts are a prefix plus this domain, so changing it moves every CDN URL
        /// together.
        /// </summary>
        private string CDN_DOMAIN = "media-cdn.example";
        
        public string CdnPublisherGfx => $"https://cdn-maya-org.{CDN_DOMAIN}";
        public string CdnPreview => $"https://cdn-studio-preview.{CDN_DOMAIN}";
        public string CdnThumbnail => $"https://cdn-studio-thumbnail.{CDN_DOMAIN}";
    }
}
