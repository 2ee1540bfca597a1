/*
 * Downloads motion library assets from CDN base addresses held by Env and hands each result to a
 * caller-supplied delegate. Every request goes through StartOperation, which chooses a texture
 * request or a plain GET, sets a timeout by asset type, and adds a bearer header from the current
 * Cognito token in the state store. Animation files are decoded into preview motions, images into
 * textures, and FBX files are returned as raw bytes. Each fetch returns a FetchProgressor for
 * polling progress or aborting.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Jalvorix.MotionLibrary
{
    /*
    Fetch Progress
    */
    internal class FetchProgressor
    {
        /// <summary>
        /// Wraps one request so callers can poll or cancel it without holding the Unity operation.
        /// </summary>
        private UnityWebRequestAsyncOperation request;
        public FetchProgressor(UnityWebRequestAsyncOperation request)
        {
            this.request = request;
        }

        public float Progress
        {
            get
            {
                // A missing operation reports 1, so it reads as complete.
                return request?.progress ?? 1f;
            }
        }

        internal void Abort()
        {
            request?.webRequest?.Abort();
        }
    }

    [ControllerInjectable(true)]
    internal class ServerFetchController : Controller, IFetchController
    {
        [MotionLibraryInject]
        Env Env { get; set; }
        [MotionLibraryInject]
        MotionLibraryStateStore State { get; set; }

        private enum AssetType
        {
            Thumbnail,
            Preview,
            Image,
            Fbx
        }

        public FetchProgressor FetchThumbnail(string name, FetchAnimationDelegate fetchDelegate)
        {
           // The name becomes a file path under the thumbnail CDN: the name abc gives the
           // CdnThumbnail address followed by /abc.rpa.
           return FetchAnimation(Env.CdnThumbnail + "/" + name + ".rpa", fetchDelegate, AssetType.Thumbnail);
        }

        public FetchProgressor FetchPreview(string name, FetchAnimationDelegate fetchDelegate)
        {
            return FetchAnimation(Env.CdnPreview + "/" + name + ".rpa", fetchDelegate, AssetType.Preview);
        }

        public FetchProgressor FetchOrganizationBanner(string organizationId, FetchTextureDelegate fetchDelegate)
        {
            // The banner and logo fetches below differ only in the file name appended after the
            // organization ID.
            return FetchTexture(Env.CdnPublisherGfx + "/" + organizationId + "/banner.jpg", fetchDelegate);
        }

        public FetchProgressor FetchOrganizationSquareBanner(string organizationId, FetchTextureDelegate fetchDelegate)
        {
            return FetchTexture(Env.CdnPublisherGfx + "/" + organizationId + "/banner_600x600.jpg", fetchDelegate);
        }

        public FetchProgressor FetchOrganizationGraphic(string organizationId, FetchTextureDelegate fetchDelegate)
        {
            // Requests the organization's folder address itself, with no file name appended.
            return FetchTexture(Env.CdnPublisherGfx + "/" + organizationId, fetchDelegate);
        }

        public FetchProgressor FetchOrganizationLogo(string organizationId, FetchTextureDelegate fetchDelegate)
        {
            return FetchTexture(Env.CdnPublisherGfx + "/" + organizationId + "/logo.jpg", fetchDelegate);
        }

        public FetchProgressor FetchOrganizationColorLogo(string organizationId, FetchTextureDelegate fetchDelegate)
        {
            return FetchTexture(Env.CdnPublisherGfx + "/" + organizationId + "/logo_color.png", fetchDelegate);
        }

        public FetchProgressor FetchOrganizationGreyLogo(string organizationId, FetchTextureDelegate fetchDelegate)
        {
            return FetchTexture(Env.CdnPublisherGfx + "/" + organizationId + "/logo_grey.png", fetchDelegate);
        }


        public FetchProgressor FetchFbx(string url, FetchFbxDelegate fetchDelegate)
        {
            Debug.Log($"Fetching fbx: {url}");
            UnityWebRequestAsyncOperation operation = StartOperation(url, AssetType.Fbx);
            if (operation == null)
            {
                return null;
            }

            // On a request error this logs and passes null. Otherwise the delegate gets the raw
            // downloaded bytes, which can also be null if there is no handler data.
            operation.completed += (AsyncOperation asyncOperation) => {
                MLDebug.LogWarning("Finished downloading FBX? " + operation.webRequest.error);
                UnityWebRequestAsyncOperation request = asyncOperation as UnityWebRequestAsyncOperation;
                if (request.webRequest.error != null)
                {
                    MLDebug.LogError(request.webRequest.error);
                    fetchDelegate(null);
                    return;
                }
                fetchDelegate(request.webRequest?.downloadHandler?.data);
            };

            return new FetchProgressor(operation);
        }

        private UnityWebRequestAsyncOperation StartOperation(string url, AssetType assetType)
        {
            // Images use a texture request so the response can be read as a texture; all other
            // types use a plain GET.
            UnityWebRequest www = assetType == AssetType.Image ? UnityWebRequestTexture.GetTexture(url) : UnityWebRequest.Get(url);

            // Timeouts are in seconds: 120 for FBX, 30 for previews, and 7 for thumbnails and
            // images.
            if (assetType == AssetType.Fbx)
            {
                www.timeout = 120;
            }
            else if (assetType == AssetType.Preview)
            {
                www.timeout = 30;
            }
            else
            {
                www.timeout = 7;
            }

            // The token is read on each request, so every fetch uses whatever token the API state
            // holds at that moment.
            www.SetRequestHeader("Authorization", "Bearer " + State.Data.ApiState.JalvorixApi.CognitoToken);
            return www.SendWebRequest();
        }

        private FetchProgressor FetchAnimation(string url, FetchAnimationDelegate fetchDelegate, AssetType assetType)
        {
            UnityWebRequestAsyncOperation operation = StartOperation(url, assetType);
            if (operation == null)
            {
                // Reports failure through the delegate right away, matching the completed
                // handler's error path.
                fetchDelegate(null, null);
                return null;
            }

            // On error the delegate is called with nulls, so callers waiting on it still get a
            // result for a failed animation fetch.
            operation.completed += (AsyncOperation asyncOperation) => {
                if(!String.IsNullOrEmpty(operation.webRequest.error))
                {
                    Debug.LogError("Failed to download file... using fallback animation file...");
                    fetchDelegate(null, null);
                    return;
                }
                UnityWebRequestAsyncOperation request = asyncOperation as UnityWebRequestAsyncOperation;
                // The importer fills this new clip from the downloaded bytes and reports back
                // through its callback. The delegate is called from that callback, not when the
                // download ends.
                AnimationClip animationClip = new AnimationClip();
                JalvorixAnimationImporter.GetAnimationClip(request.webRequest.downloadHandler.data, animationClip, (JalvorixPreviewAnimation motion, AnimationPlaceholder animationPlaceholder) =>
                {
                    fetchDelegate(motion, animationPlaceholder);
                });
            };

            return new FetchProgressor(operation);
        }

        private FetchProgressor FetchTexture(string url, FetchTextureDelegate fetchDelegate)
        {
            UnityWebRequestAsyncOperation operation = StartOperation(url, AssetType.Image);
            if (operation == null)
            {
                fetchDelegate(null);
                return null;
            }

            operation.completed += (AsyncOperation asyncOperation) => {
                try
                {
                    UnityWebRequestAsyncOperation request = asyncOperation as UnityWebRequestAsyncOperation;
                    // Any exception while reading the texture is logged and reported to the
                    // delegate as null.
                    fetchDelegate((request.webRequest.downloadHandler as DownloadHandlerTexture).texture);
                }
                catch (Exception e)
                {
                    MLDebug.LogException(e);
                    fetchDelegate(null);
                }
            };

            return new FetchProgressor(operation);
        }
    }
}
