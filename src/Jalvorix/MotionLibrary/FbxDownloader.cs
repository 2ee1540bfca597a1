using System;
using System.Collections.Generic;
using System.IO;

namespace Jalvorix.MotionLibrary
{
    /// <summary>
    /// Downloads a clip's FBX into DownloadDirectory as &lt;clip id&gt;.fbx: the download URL comes
    /// from the team endpoint when an organization is given, else the user endpoint, and the file
    /// through the fetch controller.
    /// </summary>
    internal class FbxDownloader
    {
        internal class DownloadRequest
        {
            public MotionLibraryClip clip;
            public JalvorixApi api;
            public string orgId;
            public string accessToken;
            public bool free;
        }

        private readonly Dictionary<MotionLibraryClip, FetchProgressor> downloads = new Dictionary<MotionLibraryClip, FetchProgressor>();

        public string DownloadDirectory { get; set; }

        public async void StartDownload(DownloadRequest request)
        {
            var clip = request.clip;
            downloads[clip] = null;
            try
            {
                string url = string.IsNullOrEmpty(request.orgId)
                    ? await request.api.DownloadUserMotionAsset(clip.ID)
                    : await request.api.DownloadTeamMotionAsset(clip.ID, request.orgId);
                if (!downloads.ContainsKey(clip))
                {
                    return;
                }

                var fetchController = (IFetchController)DependencyInitializer.Get(typeof(IFetchController));
                downloads[clip] = fetchController.FetchFbx(url, data =>
                {
                    if (data != null && downloads.ContainsKey(clip))
                    {
                        File.WriteAllBytes(Path.Combine(DownloadDirectory, clip.ID + ".fbx"), data);
                    }
                    downloads.Remove(clip);
                });
            }
            catch (Exception e)
            {
                MLDebug.LogException(e);
                downloads.Remove(clip);
            }
        }

        public void CancelDownload(MotionLibraryClip clip)
        {
            if (downloads.TryGetValue(clip, out var progressor))
            {
                downloads.Remove(clip);
                progressor?.Abort();
            }
        }

        /// <summary>
        /// 0 until the file starts arriving, 1 when no download of the clip is running.
        /// </summary>
        public float Progress(MotionLibraryClip clip)
        {
            if (!downloads.TryGetValue(clip, out var progressor))
            {
                return 1f;
            }
            return progressor?.Progress ?? 0f;
        }
    }
}
