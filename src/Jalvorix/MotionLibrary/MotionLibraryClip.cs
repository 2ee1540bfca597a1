/*
 * Wraps one motion-library clip: the constructor turns search-index or REST JSON into serialized
 * fields, and the getters derive display text, timing and price from them. Three loaders (preview,
 * thumbnail, FBX) share one pattern: return a cached result if present, otherwise ask the
 * IFetchController, keep its FetchProgressor while the download runs and clear it in the
 * completion callback. The per-kind attempt counter, last-fetch time and progressor together drive
 * the progress getters and a four-second retry gate. FBX bytes also reach FbxResource, which pulls
 * them through PromiseFbxFile on demand.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Jalvorix.MotionLibrary.Extensions;
using Jalvorix.Smartsuit;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    [Serializable]
    internal class MotionLibraryClip : IDisposable, ICacheable, IValuable
    {
        [SerializeField] private string id;
        [SerializeField] private string organizationId;
        [SerializeField] private string title;
        [SerializeField] private string provider;
        [SerializeField] private string originalTitle;
        [SerializeField] private List<string> categories;
        [SerializeField] private List<string> subCategories;
        [SerializeField] private ACTOR_GENDER actorGender;
        [SerializeField] private string description;
        [SerializeField] private string fileName;
        [SerializeField] private float duration;
        [SerializeField] private int fps;
        [SerializeField] private int frameCount;
        [SerializeField] private float price;
        [SerializeField] private float priceUsd;
        [SerializeField] private float priceEur;
        [SerializeField] private string priceCategory;
        [SerializeField] private string fileType;


        /// <summary>
        /// These lists have no SerializeField, so Unity serialization does not keep them; they
        /// exist only on instances built from JSON.
        /// </summary>
        private List<string> basicMotions;
        private List<string> emotions;
        private List<string> terrains;

        private int startFrame;
        private int endFrame;
        private int loopStartFrame;
        private int loopEndFrame;
        private int loopStartNormalized;
        private int loopEndNormalized;
        private bool isLooping;
        private int updatedAt;
        private int followersCount;
        private int downloadsCount;
        private int fileSize;
        private FetchProgressor thumbnailProgressor;
        private FetchProgressor previewProgressor;
        private FetchProgressor fbxProgressor;

        [MotionLibraryInject] private MotionLibraryStateStore State { get; set; }
        public MotionLibraryOrganization Organization => DependencyInitializer.Get<ApiController>().GetOrganization(this);
        public string Title => title;
        public string PublisherName => Organization?.ShortName ?? "not available";
        /// <summary>
        /// After at least one attempt, a finished fetch (progressor cleared) reports 1; before any
        /// attempt there is nothing to show, so it reports 0.
        /// </summary>
        public float ThumbnailProgress => thumbnailAttempt > 0 ? thumbnailProgressor?.Progress ?? 1 : thumbnailProgressor?.Progress ?? 0;
        public float PreviewProgress => previewAttempt > 0 ? previewProgressor?.Progress ?? 1 : previewProgressor?.Progress ?? 0;
        /// <summary>
        /// Unlike the other two, this reports 0 whenever no FBX fetch is running, whether or not
        /// one has completed.
        /// </summary>
        public float FbxProgress => fbxAttempt > 0 ? fbxProgressor?.Progress ?? 0 : fbxProgressor?.Progress ?? 0;
        private global::JalvorixPreviewAnimation AnimationClipPreview { get; set; }
        private AnimationPlaceholder AnimationClipPlaceholder { get; set; }
        private global::JalvorixPreviewAnimation ThumnbailPreview { get; set; }
        private AnimationPlaceholder ThumbnailPlaceholder { get; set; }
        private byte[] FbxData { get; set; }
        private FbxResource fbxClip = new FbxResource();

        /// <summary>
        /// When algolia is false the JSON has the REST shape and is rewritten in place into the
        /// search-index shape that CreateFromJson reads.
        /// </summary>
        public MotionLibraryClip(JObject json, bool algolia = true)
        {
            // Runs first so the injected State property is filled before anything else uses the
            // instance.
            this.InjectProperties();

            

            if (!algolia)
            {
                // The nested organization object is flattened to its id string, matching the plain
                // string the index form holds.
                json["objectID"] = json["id"].ToObject<string>();
                json["organization"] = json["organization"]["id"].ToObject<string>();
                //price category, price_eur and price_usd
                var priceCategoryJson = (JObject)json["price_category"];
                // Missing price fields fall back to an empty category and prices of 0;
                // price_category itself must be an object or the cast fails.
                json["price_category"] = priceCategoryJson["id"] != null ? priceCategoryJson["id"].ToObject<string>() : "";
                json["price_usd"] = priceCategoryJson["price_usd"] != null ? priceCategoryJson["price_usd"].ToObject<int>() : 0;
                json["price_eur"] = priceCategoryJson["price_eur"] != null ? priceCategoryJson["price_eur"].ToObject<int>() : 0;

                var removeNulls = new[]
                {
                    "duration_seconds",
                    "frame_count",
                    "is_looping",
                    "loop_frame_start",
                    "loop_frame_end",
                    "start_frame",
                    "end_frame",
                    "updated_at"
                }; 

                // Keys whose text is empty are dropped so the null-conditional reads in
                // CreateFromJson fall back to defaults instead of failing to parse "" as a number
                // or bool; e.g. "frame_count": "" ends as frameCount 0.
                foreach (var removeNull in removeNulls)
                {
                    if (json[removeNull]?.ToString() == "")
                    {
                        json.Remove (removeNull);
                    }
                }
            }

            // Registers the Task-based loader so FbxResource can request the file itself, not only
            // through GetFbx.
            fbxClip.SetFetcher(PromiseFbxFile);
            CreateFromJson(json);
        }


        private void CreateFromJson(JObject json)
        {
            // These first keys are read without ?., so a JSON object lacking any of them throws
            // here; the later keys are optional.
            id = json["objectID"].ToObject<string>();
            title = json["title"].ToObject<string>();
            organizationId = json["organization"].ToObject<string>();
            fps = json["fps"].ToObject<int>();
            if (fps == 0)
            {
                // A missing or zero fps becomes 30, which keeps the divisions in Duration and the
                // Relative frame methods from dividing by zero.
                fps = 30;
            }
            // Prices are parsed as whole numbers and then stored in float fields.
            priceUsd = json["price_usd"].ToObject<int>();
            priceEur = json["price_eur"].ToObject<int>();
            priceCategory = json["price_category"].ToObject<string>();

            description = json["description"]?.ToObject<string>();
            categories = json["categories"]?.ToObject<List<string>>();
            subCategories = json["sub_categories"]?.ToObject<List<string>>();
            basicMotions = json["basic_motions"]?.ToObject<List<string>>();
            emotions = json["emotions"]?.ToObject<List<string>>();
            terrains = json["terrains"]?.ToObject<List<string>>();

            duration = (json["duration_seconds"]?.ToObject<float>()) ?? 0;
            frameCount = (json["frame_count"]?.ToObject<int>()) ?? 0;
            isLooping = (json["is_looping"]?.ToObject<bool>()) ?? false;
            loopStartFrame = (json["loop_frame_start"]?.ToObject<int>()) ?? 0;
            loopEndFrame = (json["loop_frame_end"]?.ToObject<int>()) ?? 0;
            startFrame = (json["start_frame"]?.ToObject<int>()) ?? 0;
            endFrame = (json["end_frame"]?.ToObject<int>()) ?? 0;
            updatedAt = (json["updated_at"]?.ToObject<int>()) ?? 0;

            // Anything other than exactly "MALE" or "FEMALE" (case-sensitive), including a missing
            // value, leaves the clip as UNISEX.
            actorGender = ACTOR_GENDER.UNISEX;
            var value = json["actor_gender"]?.ToObject<string>();
            if (value != null)
            {
                switch (value)
                {
                    case "MALE":
                        actorGender = ACTOR_GENDER.MALE;
                        break;
                    case "FEMALE":
                        actorGender = ACTOR_GENDER.FEMALE;
                        break;
                }
            }
            
            
            // Every clip reports FBX regardless of the JSON, matching what GetFbx downloads.
            fileType = "FBX";
        }

        public enum ACTOR_GENDER
        {
            MALE,
            FEMALE,
            UNISEX
        }


        public string ID => id;

        /// <summary>
        /// Underscores become spaces for display, e.g. "run_fast_01" gives "run fast 01".
        /// </summary>
        public string Name => title?.Replace("_", " ");

        public string DurationText => $"{Duration}s";

        /// <summary>
        /// Tries three sources in order: the stored seconds, the loaded preview's length, then the
        /// frame range; e.g. duration 0, no preview, frames 10 to 70 at 30 fps gives 60 / 30 = 2
        /// seconds.
        /// </summary>
        public float Duration
        {
            get
            {
                if (duration > 0) return duration;
                if (AnimationClipPreview != null) return AnimationClipPreview.duration;
                if (endFrame > 0 && endFrame > startFrame && fps > 0) return (float)(endFrame - startFrame) / fps;
                return 0;
            }
        }

        public int FPS => fps;
        /// <summary>
        /// Rescales the start frame with integer division and never returns below 1; e.g.
        /// startFrame 15 at 30 fps to 60 fps gives 30, and startFrame 0 gives 1.
        /// </summary>
        public int RelativeStartFrame(int targetFps = 30) => Mathf.Max(1, targetFps * startFrame / FPS);
        /// <summary>
        /// Returns -1 when no end frame is known; e.g. endFrame 45 at 25 fps to 30 fps gives 1350 /
        /// 25 = 54.
        /// </summary>
        public int RelativeEndFrame(int targetFps = 30) => endFrame <= 0 ? -1 : targetFps * endFrame / FPS;

        public ACTOR_GENDER ActorGender => actorGender;

        public string ActorGenderStr
        {
            get
            {
                if (actorGender == ACTOR_GENDER.FEMALE) return "Female";
                return actorGender == ACTOR_GENDER.MALE ? "Male" : "Unisex";
            }
        }

        public string FileType => fileType.ToUpper();

        public string FileSize
        {
            get
            {
                // fileSize is in kilobytes; above 1024 it is shown in megabytes, e.g. 2048 gives
                // "2 MB".
                if (fileSize <= 1024) return $"{fileSize} KB";
                return $"{fileSize / 1024.0f} MB";
            }
        }

        public string PriceText => $"${Price}";
        public float Price => priceUsd;
        public float PriceUSD => priceUsd;
        public float PriceEUR => priceEur;
        /// <summary>
        /// Exact string match, so only the category id "FREE" counts.
        /// </summary>
        public bool IsFree => priceCategory == "FREE";
        public int FollowersCount => followersCount;
        public int DownloadsCount => downloadsCount;

        public List<string> Categories => categories;
        /// <summary>
        /// Keeps the store's category order and picks the entries whose Name appears in this clip's
        /// category strings; with no categories the list is empty.
        /// </summary>
        public List<SearchCategory> ActualCategories
        {
            get
            {
                var dataSource = DependencyInitializer.Get<MotionLibraryStateStore>().Data.SearchState.Categories;
                var cats = new List<SearchCategory>();
                foreach (var category in dataSource)
                {
                    if (Categories != null && Categories.Contains(category.Name)) cats.Add(category);
                }
                return cats;
            }
        }
        public List<string> SubCategories => subCategories;
        public List<string> Motions => basicMotions;

        public string OrganizationId => organizationId;
        public bool IsLooping => isLooping;
        public int LoopStartFrame => loopStartFrame;
        public int LoopEndFrame => loopEndFrame;
        public int LoopStartNormalized => loopStartNormalized;
        public int LoopEndNormalized => loopEndNormalized;
        private double lastPreviewFetchTime;
        private double lastThumbnailFetchTime;
        private double lastFbxFetchTime;
        private int previewAttempt;
        private int fbxAttempt;
        private int thumbnailAttempt;
        /// <summary>
        /// Seconds, compared against Time.realtimeSinceStartup, so the gate ignores time scale.
        /// </summary>
        private const double fetchRetryDelay = 4f;

        public void GetPreviewClip(Action<global::JalvorixPreviewAnimation, AnimationPlaceholder> onDone)
        {
            // A preview counts as cached only when both the animation and a placeholder with at
            // least one curve binding exist.
            if ((AnimationClipPlaceholder?.curveBindings?.Length ?? 0) > 0 && AnimationClipPreview != null)
            {
                onDone.Invoke(AnimationClipPreview, AnimationClipPlaceholder);
                return;
            }

            // Throttles retries: after an attempt that is no longer running, calls within four
            // seconds get the current values, which may be null, instead of a new request.
            if (previewAttempt > 0 && previewProgressor == null && Time.realtimeSinceStartup - lastPreviewFetchTime < fetchRetryDelay)
            {
                onDone.Invoke(AnimationClipPreview, AnimationClipPlaceholder);
                return;
            }

            // The timestamp and counter are set before the request, so the progress getters and
            // gate see the attempt immediately.
            lastPreviewFetchTime = Time.realtimeSinceStartup;
            previewAttempt++;
            var fetchController = (IFetchController)DependencyInitializer.Get(typeof(IFetchController));
            previewProgressor = fetchController.FetchPreview(ID, (motion, placeHolder) =>
            {
                AnimationClipPreview = motion;
                AnimationClipPlaceholder = placeHolder;
                onDone.Invoke(motion, AnimationClipPlaceholder);
                // Cleared only after onDone, so during the callback PreviewProgress still reads
                // the finished progressor.
                previewProgressor = null;
            });
            
        }

        /// <summary>
        /// Adapts the callback-based GetFbx into a Task for FbxResource; the cast relies on
        /// FbxResource's conversion to byte[].
        /// </summary>
        private Task<byte[]> PromiseFbxFile()
        {
            var tcs = new TaskCompletionSource<byte[]>();
            GetFbx(fbx =>
            {
                tcs.SetResult((byte[])fbx);
            });
            return tcs.Task;
        }

        /// <summary>
        /// Looked up from the state store on every access rather than held by the clip.
        /// </summary>
        private static JalvorixApi Api => DependencyInitializer.Get<MotionLibraryStateStore>().Data.ApiState.JalvorixApi;

        /// <summary>
        /// Declared async void, so callers learn the result only through onDone, never by awaiting.
        /// </summary>
        public async void GetFbx(Action<FbxResource> onDone)
        {
            MLDebug.Log("Getting fbx "+id);
            
            if (fbxClip == null)
            {
                fbxClip = new FbxResource();
            }
            if (fbxClip.Ready)
            {
                MLDebug.Log("Found fbx cached");
                onDone.Invoke(fbxClip);
                return;
            }

            // Same four-second gate as the preview; during it onDone receives fbxClip even if it
            // is not Ready.
            if (fbxAttempt > 0 && fbxProgressor == null && Time.realtimeSinceStartup - lastFbxFetchTime < fetchRetryDelay)
            {
                onDone.Invoke(fbxClip);
                return;
            }
            lastFbxFetchTime = Time.realtimeSinceStartup;
            fbxAttempt++;
            var urlPath = string.Empty;
            // With no team id the user download endpoint is used, otherwise the team one; either
            // way the call yields the URL path handed to FetchFbx.
            if (String.IsNullOrEmpty(GenesisUtilities.GetTeamId()))
            {
                urlPath = await Api.DownloadUserMotionAsset(ID);
            }
            else
            {
                urlPath = await Api.DownloadTeamMotionAsset(ID, GenesisUtilities.GetTeamId());
            }

            var fetchController = (IFetchController)DependencyInitializer.Get(typeof(IFetchController));
            fbxProgressor = fetchController.FetchFbx(urlPath, (clip) =>
            {
                if (clip == null)
                {
                    MLDebug.LogError("fbx clip is null: "+ID);
                }
                // A null result is only logged; it is still stored and passed on, so callers must
                // check the resource themselves.
                fbxClip.SetValue(clip);
                FbxData = clip;
                onDone.Invoke(fbxClip);
                fbxProgressor = null;
            });
        }

        public void GetThumbnailClip(Action<JalvorixPreviewAnimation, AnimationPlaceholder> onDone)
        {
            // Same cache rule as the preview: a thumbnail animation plus a placeholder with curve
            // bindings.
            if (ThumbnailPlaceholder != null && ThumbnailPlaceholder.curveBindings != null && ThumbnailPlaceholder.curveBindings.Length > 0 && ThumnbailPreview != null)
            {
                onDone.Invoke(ThumnbailPreview, ThumbnailPlaceholder);
                return;
            }
            
            // Shares the four-second retry gate used by the preview and FBX loaders, keyed on this
            // thumbnail's own counter and timestamp.
            if (thumbnailAttempt > 0 && thumbnailProgressor == null && Time.realtimeSinceStartup - lastThumbnailFetchTime < fetchRetryDelay)
            {
                onDone.Invoke(ThumnbailPreview, ThumbnailPlaceholder);
                return;
            }
            lastThumbnailFetchTime = Time.realtimeSinceStartup;
            thumbnailAttempt++;
            var fetchController = (IFetchController)DependencyInitializer.Get(typeof(IFetchController));
            thumbnailProgressor = fetchController.FetchThumbnail(ID, (motion, placeHolder) =>
            {
                ThumnbailPreview = motion;
                ThumbnailPlaceholder = placeHolder;
                onDone.Invoke(motion, placeHolder);
                thumbnailProgressor = null;
            });
        }

        /// <summary>
        /// Holds no unmanaged resources; cached data is left for the garbage collector.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The clip id serves as both cache key and stored value, so two clips with the same id are
        /// treated as one.
        /// </summary>
        public string GetKey() => ID;
        public string AsValue() => ID;
    }
}
