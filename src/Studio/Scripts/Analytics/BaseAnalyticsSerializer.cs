/*
 * Base analytics serializer: a ScriptableObject that implements IStudioAnalytics with one virtual
 * method per tracked Studio event, each empty here, so a subclass that skips an override records
 * nothing for that event. It holds inspector-assigned references to a connection, data sources and
 * setting variables for subclasses to read. It also has shared helpers that turn enum values into
 * the lower-case underscore strings used as event data. FeatureEnabled reads the current state of
 * each feature from those settings, and PremiumFeatures gives the set of features a subclass can
 * iterate when reporting.
 */
using System.Collections.Generic;
using DefaultNamespace;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using NorreNix;
using Studio.Scripts.Face.Shared;
using Studio.Scripts.Live.Preset;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.Analytics;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using UnityEngine;
using Studio.Scripts.Runtime.Common.Variables.Variables;

namespace Studio.Scripts.Analytics
{
    /// <summary> Base serializer that describe all the events we track in Studio </summary>
    public class BaseAnalyticsSerializer : ScriptableObject, IStudioAnalytics
    {
        /// <summary>
        /// No method in this class calls _connection, so only subclass overrides reach it; any
        /// subclass that uses it needs it assigned in the asset, because nothing here checks for
        /// null.
        /// </summary>
        [SerializeField] protected BaseAnalyticsConnection _connection;

        /// <summary>
        /// Data sources and variables for subclasses to read when building event data; of the
        /// fields from here to _enterpriseLivePresets, this class reads only _faces, which
        /// FeatureEnabled counts.
        /// </summary>
        [SerializeField] protected StudioSettingsVariable _studioSettings;
        [SerializeField] protected UserSessionVariable _session;
        [SerializeField] protected DataSourceTeams _teams;
        [SerializeField] protected StringAlwaysRaiseVariable _currentTeamId; 
        [SerializeField] protected RecordingInfoDataSource _recordings;
        [SerializeField] protected DataSourceActors _liveActors;
        [SerializeField] protected FilterData _filters;
        [SerializeField] protected DataSourceBodyProfiles _bodyProfiles;
        [SerializeField] protected FaceDataSource _faces;
        [SerializeField] protected DataSourceVr _trackers;
        [SerializeField] protected DataSourceProp _props;
        [SerializeField] protected RemoteDeviceSource _remoteControls;
        [SerializeField] protected LivePresetBinDataSource _standardLivePresets;
        [SerializeField] protected LivePresetBinDataSource _enterpriseLivePresets;
        
        #region Settings

        /// <summary>
        /// FeatureEnabled reads the CSV velocity, angular velocity, acceleration and joint-angle
        /// flags, _exportFps and the four private flags below; the other settings here are read by
        /// no method of this class.
        /// </summary>
        [SerializeField] protected BoolVariable _exportVp;
        [SerializeField] protected BoolVariable _exportFace;
        [SerializeField] protected LicenseVariable _license;
        [SerializeField] protected BoolVariable _exportCsvPosition;
        [SerializeField] protected BoolVariable _exportCsvAngularVelocity;
        [SerializeField] protected BoolVariable _exportCsvVelocity;
        [SerializeField] protected BoolVariable _exportCsvJointAngles;
        [SerializeField] protected BoolVariable _exportCsvAcceleration;
        [SerializeField] protected BoolVariable _exportMesh;
        [SerializeField] protected BoolVariable _exportFbxAscii;
        [SerializeField] protected BoolVariable _exportFbxBinary;
        [SerializeField] protected IntVariable _exportFbxVersion;
        [SerializeField] protected IntVariable _exportSkeletonTarget;
        [SerializeField] protected DataSourceExportTargetOption _exportTargetOptions;
        [SerializeField] protected FloatVariable _exportFps;
        /// <summary>
        /// These four flags are private, so subclasses can see their values only through
        /// FeatureEnabled.
        /// </summary>
        [SerializeField] private BoolVariable _commandApiEnabled;
        [SerializeField] private BoolVariable _dataForwardingEnabled;
        [SerializeField] private BoolVariable _virtualProductionEnabled;
        [SerializeField] private BoolVariable _exportC3dSelected;

        #endregion
        
        #region Services

        [SerializeField] protected MotionLibraryAnalytics mlAnalytics;

        #endregion

        /// <summary>
        /// Starts false and nothing in this class sets it; it is protected so subclass session
        /// tracking can read and write it.
        /// </summary>
        protected bool _sessionStarted = false;

        /// <summary>
        /// Expression-bodied, so each read allocates a new five-element array (indexes 0 to 4); a
        /// caller indexing it must stay in that range or get IndexOutOfRangeException.
        /// </summary>
        protected string[] FbxVersions => new[]
        {
            "FBX201100", "FBX201200", "FBX201300", "FBX201400", "FBX201600"
        };

        #region Public Events

        #region Global

        /// <summary>
        /// Every Track method in this class has an empty body, so the base class and any subclass
        /// that does not override a method drop that event without error.
        /// </summary>
        public virtual void TrackStudioLaunched()
        {
        }

        public virtual void TrackSignUp(string email)
        {
        }

        public virtual void TrackSessionStarted()
        {
        }

        public virtual void TrackSessionEnded()
        {
        }

        public virtual void TrackSignOut()
        {
        }

        public virtual void TrackActivePremiumFeatures()
        {
        }

        public virtual void TrackActiveStudioLiveFeatures()
        {
        }

        public virtual void TrackActiveFilters()
        {
        }

        public virtual void TrackActiveInputs()
        {
        }

        public virtual void TrackStoredBodyProfiles()
        {
        }

        public virtual void TrackStoredRecordings()
        {
        }

        public virtual void TrackStoredProjects()
        {
        }

        public virtual void TrackCalibration(ActorTPoser.CalibrationStruct calibration)
        {
        }

        public virtual void TrackDataExport(ExportEvent export)
        {
        }

        public virtual void TrackPremiumFeatureAction(FeatureType feature)
        {
        }

        /// <summary>
        /// Not virtual: it always routes through TrackPremiumFeatureAction with FeatureType.Face,
        /// so a subclass changes its behaviour by overriding TrackPremiumFeatureAction, not this
        /// method.
        /// </summary>
        public void TrackFaceAction() => TrackPremiumFeatureAction(FeatureType.Face);

        /// <summary>
        /// Same routing as TrackFaceAction, with FeatureType.VideoReference.
        /// </summary>
        public void TrackVideoReferenceAction() => TrackPremiumFeatureAction(FeatureType.VideoReference);

        public virtual void TrackLiveFilterAction(int index)
        {
        }

        public virtual void TrackPlaybackFilterEnabled(FilterStruct filter)
        {
        }

        /// <summary>
        /// The global:: prefix is needed because a using for Studio.Scripts.Jalvorix exists, so a
        /// bare Jalvorix inside the Studio.Scripts namespace would resolve to
        /// Studio.Scripts.Jalvorix instead of the filter library's Filter type.
        /// </summary>
        public virtual void TrackPlaybackFilterDisabled(global::Jalvorix.Smartsuit.Studio.Filters.Filter filter)
        {
        }

        public virtual void TrackStudioLiveFeatureEnabled(string feature)
        {
        }

        public virtual void TrackStudioLiveFeatureDisabled(string feature)
        {
        }
        
        public virtual void TrackInputConnected(InputSource input, string id)
        {
        }

        public virtual void TrackInputDisconnected(InputSource input)
        {
        }

        public virtual void TrackLocalSettings(LocalSettings localSettings)
        {
        }
        
        public virtual void TrackSuitHubEvent(HubEvent hubEvent)
        {
        }

        public virtual void TrackTeamSelection()
        {
        }

        #endregion

        #region Solution

        public virtual void TrackProjectCreated(Solution project)
        {
        }

        public virtual void TrackProjectDeleted(Solution project)
        {
        }

        #endregion

        #region Recordings

        public virtual void TrackRecordingCreated(RecInfo recording)
        {
        }

        public virtual void TrackRecordingDeleted()
        {
        }

        #endregion

        #region BodyModel

        public virtual void TrackBodyProfileAdded(BodyModel bodyModel)
        {
        }

        public virtual void TrackBodyProfileDeleted(BodyModel bodyModel)
        {
        }

        #endregion

        #region GenericEvent

        public virtual void TrackGenericEvent(string eventName, string data)
        {
        }

        #endregion

        #region BeforeCloseStudio

        public virtual void TrackStudioExited()
        {
        }

        #endregion

        #region GenericEvent

        public virtual void TrackTest()
        {
        }

        #endregion

        #region UserInfo

        public virtual void SetUserInfo()
        {
        }

        #endregion

        #region ExplicitOptIn

        public virtual void SetExplicitOptIn()
        {
        }

        #endregion

        #region Settings

        /// <summary>
        /// Unlike the other four settings helpers this one is virtual, so a subclass can replace it
        /// outright; the rest always pass a fixed FeatureType to TrackPremiumFeatureAction.
        /// </summary>
        public virtual void TrackExportFps() => TrackPremiumFeatureAction(FeatureType.ExportFps);

        public void TrackExportCsvAngularVelocity() =>
            TrackPremiumFeatureAction(FeatureType.ExportCsvAngularVelocity);

        public void TrackExportCsvVelocity() => TrackPremiumFeatureAction(FeatureType.ExportCsvVelocity);

        public void TrackExportCsvAngularAcceleration() =>
            TrackPremiumFeatureAction(FeatureType.ExportCsvAngularAcceleration);

        public void TrackExportCsvAcceleration() => TrackPremiumFeatureAction(FeatureType.ExportCsvAcceleration);

        #endregion

        #region CharacterSelection
        
        #region UI
        
        #region MotionLibraryCanvas
        
        /// <summary>
        /// The Motion Library and account menu hooks below are empty one-line virtuals that carry
        /// at most an origin or url string or a CartAnalytics object, so any further detail a
        /// subclass records must come from its own fields, such as mlAnalytics.
        /// </summary>
        public virtual void TrackMotionLibraryWindowOpened() { }

        public virtual void TrackMotionLibraryWindowClosed() { }

        public virtual void TrackMotionLibrarySearch() { }

        public virtual void TrackMotionLibrarySearchPage() { }

        public virtual void TrackMotionLibraryLibraryPage() { }

        public virtual void TrackMotionLibraryFilterCategoryChange() { }

        public virtual void TrackMotionLibraryFilterSubCategoryChange() { }

        public virtual void TrackMotionLibraryFilterGenderMaleChanged() { }

        public virtual void TrackMotionLibraryFilterGenderFemaleChanged() { }

        public virtual void TrackMotionLibraryFilterGenderLoopChanged() { }

        public virtual void TrackMotionLibrarySortingChanged() { }

        public virtual void TrackMotionLibraryClearAllFilters() { }
        
        public virtual void TrackMotionLibraryAddClipToCart() { }

        public virtual void TrackMotionLibraryRemoveClipFromCart() { }

        public virtual void TrackMotionLibraryCartPanelOpened(string origin) { }
        
        public virtual void TrackMotionLibraryCartPanelClosed() { }

        public virtual void TrackMotionLibraryCartPanelConfirmOrder() { }

        public virtual void TrackMotionLibraryCartPanelCheckout(CartAnalytics cart) { }
        
        public virtual void TrackMotionLibraryCartPanelTopup() { }

        public virtual void TrackMotionLibraryImportSingle() { }

        public virtual void TrackMotionLibraryImportMultiple() { }

        public virtual void TrackMotionLibraryImportMultipleConfirmationOpen() { }

        public virtual void TrackMotionLibraryImportMultipleConfirmationCheckout(CartAnalytics cart) { }
        
        public virtual void TrackMotionLibraryImportMultipleConfirmationSkip() { }

        public virtual void TrackMotionLibraryNavigationCategories() { }

        public virtual void TrackMotionLibraryNavigationPublishers() { }

        public virtual void TrackMotionLibraryNavigationLibrary() { }

        public virtual void TrackMotionLibraryNavigationCharacterSelection() { }

        public virtual void TrackMotionLibraryNavigationLogo() { }

        public virtual void TrackMotionLibraryCategoryClicked() { }

        public virtual void TrackMotionLibraryPublisherClicked() { }

        public virtual void TrackMotionLibraryPublisherWebsiteClicked(string url) { }

        public virtual void TrackMotionLibraryPublisherImdbClicked(string url) { }

        public virtual void TrackMotionLibraryCharacterChanged() { }

        public virtual void TrackMotionLibraryShutdownState() { }

        public virtual void TrackMotionLibraryImportMultipleConfirmationTopup() { }

        public virtual void TrackMotionLibraryUserProfileTopup() { }
        
        public virtual void TrackMotionLibraryFullPreviewOpen() { }

        public virtual void TrackMotionLibraryFullPreviewAddToCart() { }

        public virtual void TrackMotionLibraryFullPreviewImport() { }

        public virtual void TrackMotionLibraryFullPreviewClose() { }

        public virtual void TrackMotionLibraryOpenImportFolder(string origin) { }

        public virtual void TrackMotionLibraryClickSearch() { }

        #endregion
        
        #region AccountMenu
        
        public virtual void TrackClickManageAccount() { }

        public virtual void TrackClickManageTeam() { }
        
        public virtual void TrackClickBilling() { }

        public virtual void TrackClickWhatsNew() { }
        
        public virtual void TrackClickOrderHistory() { }
        
        public virtual void TrackClickDocumentation() { }
        
        public virtual void TrackClickHelpAndCommunity() { }
        
        public virtual void TrackClickChangeTeam() { }

        #endregion
        
        #endregion
        
        #region Filter
        
        /// <summary>
        /// Has no Track prefix but is a tracking hook like the others; it receives the new expanded
        /// state and does nothing here.
        /// </summary>
        public virtual void ToggleFilter(bool expanded) { }

        #endregion

        #endregion

        #endregion
        
        /// <summary>
        /// Maps an EventAction to the short word used in event data; several differ from the enum
        /// name, e.g. Enabled gives on, Disabled gives off and Recorded gives record.
        /// </summary>
        protected string EventActionToString(EventAction action)
        {
            switch (action)
            {
                case EventAction.Enabled:
                    return "on";
                case EventAction.Disabled:
                    return "off";
                case EventAction.Created:
                    return "created";
                case EventAction.Deleted:
                    return "deleted";
                case EventAction.Connected:
                    return "connected";
                case EventAction.Disconnected:
                    return "disconnected";
                case EventAction.Recorded:
                    return "record";
                case EventAction.Stored:
                    return "stored";
                default:
                    // Unlisted values fall back to unknown_ plus the :g format, so a named member
                    // gives its name and an undefined numeric value such as (EventAction)42 gives
                    // unknown_42.
                    return $"unknown_{action:g}";
            }
        }

        /// <summary>
        /// Covers all ten PremiumFeatures plus Face, whose string face_capture differs from its
        /// enum name.
        /// </summary>
        protected string FeatureToString(FeatureType feature)
        {
            switch (feature)
            {
                case FeatureType.IpForwardingInternal:
                    return "ip_forwarding_internal";
                case FeatureType.VideoReference:
                    return "video_reference";
                case FeatureType.VirtualProduction:
                    return "virtual_production";
                case FeatureType.CommandApi:
                    return "command_api";
                case FeatureType.Face:
                    return "face_capture";
                case FeatureType.ExportFps:
                    return "export_fps";
                case FeatureType.ExportCsvAngularAcceleration:
                    return "export_csv_angular_acceleration";
                case FeatureType.ExportCsvAcceleration:
                    return "export_csv_acceleration";
                case FeatureType.ExportCsvVelocity:
                    return "export_csv_velocity";
                case FeatureType.ExportCsvAngularVelocity:
                    return "export_csv_angular_velocity";
                case FeatureType.ExportC3dSelected:
                    return "export_c3d_selected";
                default:
                    // Same fallback as EventActionToString: unknown_ followed by the member name
                    // or number.
                    return $"unknown_{feature:g}";
            }
        }
        /// <summary>
        /// Reads each feature's state live from its setting at call time, with no caching; any
        /// FeatureType value without a case returns false.
        /// </summary>
        protected bool FeatureEnabled(FeatureType feature)
        {
            switch (feature)
            {
                // These variables are dereferenced with no null check, so each must be assigned in
                // the asset before FeatureEnabled is asked about its feature.
                case FeatureType.IpForwardingInternal:
                    return _dataForwardingEnabled.Value;
                case FeatureType.VideoReference:
                    // Looks up the live camera memory setting; the ?. and ?? false make a missing
                    // setting read as off instead of throwing.
                    return MemoryBehavior.GetMemorySetting<LiveCamera>(MemoryBehavior
                        .StudioMemorySetting.CameraLive)?.isLive ?? false;
                case FeatureType.VirtualProduction:
                    return _virtualProductionEnabled.Value;
                case FeatureType.CommandApi:
                    return _commandApiEnabled.Value;
                case FeatureType.Face:
                    // On whenever the face source holds at least one entry: Count 1 gives true,
                    // Count 0 gives false.
                    return _faces.Count > 0;
                case FeatureType.ExportCsvVelocity:
                    return _exportCsvVelocity.Value;
                case FeatureType.ExportCsvAngularVelocity:
                    return _exportCsvAngularVelocity.Value;
                case FeatureType.ExportCsvAcceleration:
                    return _exportCsvAcceleration.Value;
                case FeatureType.ExportCsvAngularAcceleration:
                    return _exportCsvJointAngles.Value;
                case FeatureType.ExportFps:
                    // Only a value strictly below 100 counts as on: 60 gives true, while 100 and
                    // 120 both give false.
                    return _exportFps.Value < 100;
                case FeatureType.ExportC3dSelected:
                    return _exportC3dSelected.Value;
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Maps an input source to its lower-case event name, with the same unknown_ fallback for
        /// unlisted values.
        /// </summary>
        protected string InputToString(InputSource input)
        {
            switch (input)
            {
                case InputSource.Suit:
                    return "suit";
                case InputSource.Face:
                    return "face";
                case InputSource.Tracker:
                    return "tracker";
                case InputSource.Prop:
                    return "prop";
                case InputSource.RemoteControl:
                    return "remote_control";
                default:
                    return $"unknown_{input:g}";
            }
        }
        
        /// <summary>
        /// Expression-bodied, so each read returns a new array of ten features; Face is handled by
        /// FeatureToString and FeatureEnabled but is not in this list, so code iterating
        /// PremiumFeatures never visits it.
        /// </summary>
        protected IEnumerable<FeatureType> PremiumFeatures =>
            new[]
            {
                FeatureType.CommandApi,
                FeatureType.IpForwardingInternal,
                FeatureType.VirtualProduction,
                FeatureType.VideoReference,
                FeatureType.ExportFps,
                FeatureType.ExportCsvAngularVelocity,
                FeatureType.ExportCsvVelocity,
                FeatureType.ExportCsvAngularAcceleration,
                FeatureType.ExportCsvAcceleration,
                FeatureType.ExportC3dSelected
            };
    }
}
