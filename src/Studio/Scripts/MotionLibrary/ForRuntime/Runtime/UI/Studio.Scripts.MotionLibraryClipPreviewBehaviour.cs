/*
 * Loads a thumbnail or preview clip for the search entry it is wired to whenever that entry
 * starts, and hands the result to a playback controller at a configured normalized start time.
 * Awake subscribes to the entry's start event and OnDestroy removes the handler. A new thumbnail
 * request cancels the pending one's token, so a late callback is ignored; preview requests instead
 * capture a generation counter that each entry start bumps. Begin and end UnityEvents bracket each
 * load.
 */
namespace Studio.Scripts.MotionLibrary.ForRuntime.Runtime.UI
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using global::Jalvorix.MotionLibrary;
    using Scripts.Definitions;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    ///     A monobehavior for handling the download of the thumbnail, or preview if assigned in a given ClipEntry.
    /// </summary>
    [Serializable]
    public class MotionLibraryClipPreviewBehaviour : MonoBehaviour
    {
        [SerializeField]
        private MotionLibraryClipSearchEntry       clipEntry;
        [SerializeField]
        private MotionLibraryClipPlaybackController playbackController;

        [Space(10)]
        [SerializeField]
        private bool  loadThumbnailOnLoad;
        [SerializeField]
        private float startThumbnailAtNormalized;

        [SerializeField]
        private bool  loadPreviewOnLoad;
        [SerializeField]
        private float startPreviewAtNormalized;

        [Space(10)]
        [SerializeField]
        private UnityEvent onThumbnailLoadBegin;
        [SerializeField]
        private UnityEvent onThumbnailLoadEnd;

        [SerializeField]
        private UnityEvent onPreviewLoadBegin;
        [SerializeField]
        private UnityEvent onPreviewLoadEnd;

        /// <summary>
        /// Cleared on each entry start and set once a preview for the current clip has been
        /// applied; later preview callbacks for the same clip are not applied.
        /// </summary>
        private bool                    isPreviewClipLoaded;
        private bool                    isPreviewClipLoading;
        /// <summary>
        /// Incremented each time the entry starts, so preview results requested for an earlier clip are not applied.
        /// </summary>
        private int                     previewGeneration;
        /// <summary>
        /// Token source of the pending thumbnail request; replaced by each new request and set to
        /// null when a callback completes.
        /// </summary>
        private CancellationTokenSource cts;

        private void Awake()
        {
            if (clipEntry != null)
                clipEntry.onEntryStart += ClipEntry_onEntryStart;
        }

        private void OnDestroy()
        {
            if (clipEntry != null)
                clipEntry.onEntryStart -= ClipEntry_onEntryStart;
        }

        private void ClipEntry_onEntryStart(object sender, EventArgs e)
        {
            // Resetting before the downloads lets the new clip's first preview be applied, and
            // bumping the generation turns away callbacks from the previous clip.
            isPreviewClipLoaded = false;
            previewGeneration++;
            if (loadThumbnailOnLoad)
                DownloadThumbnail();
            if (loadPreviewOnLoad)
                DownloadPreview();
        }

        public async void DownloadThumbnail()
        {
            // A thumbnail still pending has its token cancelled, so its callback returns without
            // touching the controller; the loading flag is only cleared by a callback that
            // completes.
            if (isPreviewClipLoading)
                cts?.Cancel();
            cts                 = new CancellationTokenSource();
            isPreviewClipLoading = true;
            onThumbnailLoadBegin?.Invoke();
            try
            {
                // The returned task is already complete and the result arrives through the
                // callback, so the catch only sees exceptions thrown while starting the request.
                await StartDownloadThumbnail(cts.Token);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        private Task StartDownloadThumbnail(CancellationToken ct)
        {
            clipEntry?.Value?.GetThumbnailClip((preview, placeholder) =>
                                               {
                                                   if (ct.IsCancellationRequested)
                                                       return;
                                                   playbackController?.SetAnimationClip(preview, placeholder, false);
                                                   playbackController?.GoToNormalizedTime(startThumbnailAtNormalized);
                                                   isPreviewClipLoading = false;
                                                   onThumbnailLoadEnd?.Invoke();
                                                   cts = null;
                                               });
            return Task.CompletedTask;
        }

        public void DownloadPreview()
        {
            onPreviewLoadBegin?.Invoke();
            // Captured now and compared in the callback: if the entry restarted in between, the
            // counter no longer matches and the old clip is not applied.
            var generation = previewGeneration;
            clipEntry?.Value?.GetPreviewClip((preview, placeholder) =>
                                             {
                                                 // Only the first preview result for the current clip is applied;
                                                 // onPreviewLoadEnd still fires for every callback.
                                                 if (playbackController != null && !isPreviewClipLoaded && generation == previewGeneration)
                                                 {
                                                     playbackController?.SetAnimationClip(preview, placeholder, true);
                                                     playbackController?.GoToNormalizedTime(startPreviewAtNormalized);
                                                     isPreviewClipLoaded = true;
                                                 }
                                                 onPreviewLoadEnd?.Invoke();
                                             });
        }
    }
}
