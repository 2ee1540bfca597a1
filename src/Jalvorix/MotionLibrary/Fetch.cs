/*
 * Declares the callback shapes and the fetch contract for loading remote media. The media are
 * animation thumbnails and previews, organization artwork as textures, and raw FBX bytes. Each
 * fetch method takes a name, an organization id or a URL, plus a delegate that receives the
 * result. Each returns a FetchProgressor for tracking the request.
 */
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Delivers the loaded preview animation together with the placeholder it belongs to.
    /// </summary>
    internal delegate void FetchAnimationDelegate(JalvorixPreviewAnimation animation, AnimationPlaceholder placeHolder);
    internal delegate void FetchTextureDelegate(Texture texture);
    internal delegate void FetchFbxDelegate(byte[] data);

    internal interface IFetchController
    {
        FetchProgressor FetchThumbnail(string name, FetchAnimationDelegate fetchDelegate);
        
        FetchProgressor FetchPreview(string name, FetchAnimationDelegate fetchDelegate);
        
        FetchProgressor FetchOrganizationBanner(string organizationId, FetchTextureDelegate fetchDelegate);
        
        FetchProgressor FetchOrganizationSquareBanner(string organizationId, FetchTextureDelegate fetchDelegate);

        FetchProgressor FetchOrganizationGraphic(string organizationId, FetchTextureDelegate fetchDelegate);

        FetchProgressor FetchOrganizationLogo(string organizationId, FetchTextureDelegate fetchDelegate);
        
        FetchProgressor FetchOrganizationColorLogo(string organizationId, FetchTextureDelegate fetchDelegate);

        FetchProgressor FetchOrganizationGreyLogo(string organizationId, FetchTextureDelegate fetchDelegate);
        
        /// <summary>
        /// Unlike the other fetches, this takes a full URL and hands back raw bytes rather than a
        /// loaded asset.
        /// </summary>
        FetchProgressor FetchFbx(string url, FetchFbxDelegate fetchDelegate);
    }
}
