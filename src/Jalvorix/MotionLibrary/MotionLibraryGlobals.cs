#if UNITY_EDITOR
using Studio.Scripts.MotionLibrary.Functions;
#endif

using System.Threading.Tasks;
using Jalvorix.MotionLibrary.Models;
using UnityEngine;
using IDisposable = Jalvorix.MotionLibrary.IDisposable;

namespace Jalvorix.MotionLibrary
{
    internal enum RegisterResponse
    {
        SUCCESS,
        INSUFFICIENT_SUBSCRIPTION,
        UNKNOWN_ERR
    }

    internal enum CognitoResponse
    {
        SUCCESS,
        USER_NOT_EXISTS,
        UNKNOWN_ERR
    }

    public interface ITypeCache
    {
        void SoftDispose();
    }

    public interface IAsyncQueueItem
    {
        Task Task { get; }
        
        void Run();
    }

    internal interface IDisposable
    {
        void Dispose();
    }

    internal interface IForceUpdate
    {
        bool RequiresUpdate { get; }
        
        int UpdateCoolDown { get; }
    }
    
    internal interface IMotionLibraryEnvironment
    {
        string EnvironmentId { get; }

        string Domain { get; }
    
        string AlgoliaAppId { get; }
    
        string AlgoliaApiKey { get; }
    
        string AlgoliaPrimaryIndex { get; }
    
        string AlgoliaCreatedAscIndex { get; }
    
        string AlgoliaCreatedDescIndex { get; }
    
        string AlgoliaTitleAscIndex { get; }
    
        string AlgoliaTitleDescIndex { get; }
    
        string AlgoliaPriceAscIndex { get; }
    
        string AlgoliaPriceDescIndex { get; }
    
        string AlgoliaCategoryIndex { get; }

        string CheckOutUrl(string orderId);
        
        string CognitoUserPoolId { get; }

        string CognitoIdentityPoolId { get; }
    
        string CognitoProvider { get; }
    
        string PinpointClientId { get; }
    
        string CredentialsClientId { get; }

        string ClientId { get; }
    
        string CredentialsEndpoint { get; }
    
        string CredentialsPayboxEndPoint { get; }
    
        string CredentialsSecret { get; }

        string AssetStoreSubscriptionUrl { get; }
    
        string AssetStorePluginUrl { get; }
    
        bool Valid { get; }

        bool IsDev { get; }

        string CdnThumbnail { get; }

        string CdnPreview { get; }

        string CdnPublisherGfx { get; }
    }

    namespace Extensions
    {
        internal interface IPoolable<O> : IDisposable
        {
            void Init(O options);

            bool Popped { get; set; }
        }
    }
}
