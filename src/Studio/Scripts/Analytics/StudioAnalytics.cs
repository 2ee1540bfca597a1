/*
 * Single entry point for Studio analytics: a ScriptableObject implementing IStudioAnalytics whose
 * every method forwards its arguments unchanged to one assigned BaseAnalyticsSerializer. Which
 * events produce data therefore depends entirely on the serializer asset wired into _serializer,
 * and assigning a DummyAnalyticsSerializer turns every call into a no-op. It holds no state beyond
 * the two serializer references. It does no filtering, batching or reordering, so calls reach the
 * serializer in the order they are made.
 */
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Usb;
using NorreNix;
using UnityEngine;

namespace Studio.Scripts.Analytics
{
    [CreateAssetMenu(fileName = "StudioAnalytics.Asset", menuName = "Studio/Analytics/Studio Analytics")]
    public class StudioAnalytics : ScriptableObject, IStudioAnalytics
    {
        /// <summary>
        /// Target of every forwarding call; nothing here checks it for null, so it must be set in
        /// the asset for any event to be handled.
        /// </summary>
        [SerializeField] private BaseAnalyticsSerializer _serializer;
        [SerializeField] private BaseAnalyticsSerializer _editorSerializer;

        /// <summary>
        /// Always returns _serializer; because every method goes through this one property,
        /// changing which serializer handles events needs an edit only here.
        /// </summary>
        private BaseAnalyticsSerializer CurrentSerializer => _serializer;

        public void TrackStudioLaunched() => CurrentSerializer.TrackStudioLaunched();

        /// <summary>
        /// The email is passed straight on with no check or change here; whatever happens to it is
        /// up to the serializer.
        /// </summary>
        public void TrackSignUp(string email) => CurrentSerializer.TrackSignUp(email);

        public void TrackSessionStarted() => CurrentSerializer.TrackSessionStarted();

        public void TrackSessionEnded() => CurrentSerializer.TrackSessionEnded();
        public void TrackSignOut() => CurrentSerializer.TrackSignOut();

        /// <summary>
        /// These calls take no arguments, so any state they report must come from the serializer's
        /// own assigned data sources and settings.
        /// </summary>
        public void TrackActivePremiumFeatures() => CurrentSerializer.TrackActivePremiumFeatures();
        
        public void TrackActiveStudioLiveFeatures() => CurrentSerializer.TrackActiveStudioLiveFeatures();

        public void TrackActiveFilters() => CurrentSerializer.TrackActiveFilters();

        public void TrackActiveInputs() => CurrentSerializer.TrackActiveInputs();

        public void TrackStoredBodyProfiles() => CurrentSerializer.TrackStoredBodyProfiles();

        public void TrackStoredRecordings() => CurrentSerializer.TrackStoredRecordings();

        public void TrackStoredProjects() => CurrentSerializer.TrackStoredProjects();

        public void TrackCalibration(ActorTPoser.CalibrationStruct calibration) => CurrentSerializer.TrackCalibration(calibration);

        public void TrackDataExport(ExportEvent export) => CurrentSerializer.TrackDataExport(export);

        /// <summary>
        /// Generic entry for feature use; TrackFaceAction, TrackVideoReferenceAction and the export
        /// helpers below reach the same serializer method with a fixed FeatureType.
        /// </summary>
        public void TrackPremiumFeatureAction(FeatureType feature) =>
            CurrentSerializer.TrackPremiumFeatureAction(feature);

        /// <summary>
        /// Calls the serializer's wrapper, not TrackPremiumFeatureAction(FeatureType.Face)
        /// directly; both end in the same serializer override.
        /// </summary>
        public void TrackFaceAction() => CurrentSerializer.TrackFaceAction();

        public void TrackVideoReferenceAction() => CurrentSerializer.TrackVideoReferenceAction();

        public void TrackStudioLiveFeatureEnabled(string feature) => CurrentSerializer.TrackStudioLiveFeatureEnabled(feature);

        public void TrackStudioLiveFeatureDisabled(string feature) => CurrentSerializer.TrackStudioLiveFeatureDisabled(feature);

        /// <summary>
        /// The index passes through unchecked; any range rule for it lives in the serializer.
        /// </summary>
        public void TrackLiveFilterAction(int index) => CurrentSerializer.TrackLiveFilterAction(index);

        public void TrackPlaybackFilterEnabled(FilterStruct filter) => CurrentSerializer.TrackPlaybackFilterEnabled(filter);

        /// <summary>
        /// Filter resolves here through the Jalvorix.Smartsuit.Studio.Filters using directive, the
        /// same type the serializer names with a global:: qualifier.
        /// </summary>
        public void TrackPlaybackFilterDisabled(Filter filter) => CurrentSerializer.TrackPlaybackFilterDisabled(filter);

        /// <summary>
        /// An id is forwarded only on connect; the disconnect call carries just the input kind.
        /// </summary>
        public void TrackInputConnected(InputSource input, string id) =>
            CurrentSerializer.TrackInputConnected(input, id);

        public void TrackInputDisconnected(InputSource input) => CurrentSerializer.TrackInputDisconnected(input);

        public void TrackLocalSettings(LocalSettings localSettings) => CurrentSerializer.TrackLocalSettings(localSettings);

        public void TrackSuitHubEvent(HubEvent hubEvent) => CurrentSerializer.TrackSuitHubEvent(hubEvent);

        public void TrackTeamSelection() => CurrentSerializer.TrackTeamSelection();

        public void TrackRecordingCreated(RecInfo recording) => CurrentSerializer.TrackRecordingCreated(recording);

        public void TrackRecordingDeleted() => CurrentSerializer.TrackRecordingDeleted();

        public void TrackProjectCreated(Solution project) => CurrentSerializer.TrackProjectCreated(project);

        public void TrackProjectDeleted(Solution project) => CurrentSerializer.TrackProjectDeleted(project);

        public void TrackBodyProfileAdded(BodyModel bodyModel) => CurrentSerializer.TrackBodyProfileAdded(bodyModel);

        public void TrackBodyProfileDeleted(BodyModel bodyModel) => CurrentSerializer.TrackBodyProfileDeleted(bodyModel);

        /// <summary>
        /// Free-form event name and data string, forwarded as is; no naming rule is enforced here.
        /// </summary>
        public void TrackGenericEvent(string eventName, string data) => CurrentSerializer.TrackGenericEvent(eventName, data);
        
        public void TrackStudioExited() => CurrentSerializer.TrackStudioExited();

        public void TrackTest() => CurrentSerializer.TrackTest();

        /// <summary>
        /// SetUserInfo and SetExplicitOptIn take no arguments, so whatever they set comes from the
        /// serializer's own fields.
        /// </summary>
        public void SetUserInfo() => CurrentSerializer.SetUserInfo();

        public void SetExplicitOptIn() => CurrentSerializer.SetExplicitOptIn();

        /// <summary>
        /// Reaches the serializer's virtual TrackExportFps, which a subclass may override; the four
        /// CSV helpers after it reach non-virtual serializer methods that always map to
        /// TrackPremiumFeatureAction.
        /// </summary>
        public void TrackExportFps() => CurrentSerializer.TrackExportFps();

        public void TrackExportCsvAngularVelocity() => CurrentSerializer.TrackExportCsvAngularVelocity();

        public void TrackExportCsvVelocity() => CurrentSerializer.TrackExportCsvVelocity();

        public void TrackExportCsvAngularAcceleration() => CurrentSerializer.TrackExportCsvAngularAcceleration();

        public void TrackExportCsvAcceleration() => CurrentSerializer.TrackExportCsvAcceleration();
        
        #region MotionLibraryCanvas
        
        /// <summary>
        /// Each Motion Library call forwards one-to-one to the serializer hook of the same name and
        /// shape; the origin and url strings and the CartAnalytics objects pass through unchecked.
        /// </summary>
        public void TrackMotionLibraryWindowOpened() => CurrentSerializer.TrackMotionLibraryWindowOpened();
        
        public void TrackMotionLibraryWindowClosed() => CurrentSerializer.TrackMotionLibraryWindowClosed();
        
        public void TrackMotionLibrarySearch() => CurrentSerializer.TrackMotionLibrarySearch();
        
        public void TrackMotionLibrarySearchPage() => CurrentSerializer.TrackMotionLibrarySearchPage();
        
        public void TrackMotionLibraryLibraryPage() => CurrentSerializer.TrackMotionLibraryLibraryPage();

        public void TrackMotionLibraryFilterCategoryChange() => CurrentSerializer.TrackMotionLibraryFilterCategoryChange();

        public void TrackMotionLibraryFilterSubCategoryChange() => CurrentSerializer.TrackMotionLibraryFilterSubCategoryChange();

        public void TrackMotionLibraryFilterGenderMaleChanged() => CurrentSerializer.TrackMotionLibraryFilterGenderMaleChanged();
        
        public void TrackMotionLibraryFilterGenderFemaleChanged() => CurrentSerializer.TrackMotionLibraryFilterGenderFemaleChanged();
        
        public void TrackMotionLibraryFilterGenderLoopChanged() => CurrentSerializer.TrackMotionLibraryFilterGenderLoopChanged();

        public void TrackMotionLibrarySortingChanged() => CurrentSerializer.TrackMotionLibrarySortingChanged();
        
        public void TrackMotionLibraryClearAllFilters() => CurrentSerializer.TrackMotionLibraryClearAllFilters();

        public void TrackMotionLibraryAddClipToCart() => CurrentSerializer.TrackMotionLibraryAddClipToCart();
        
        public void TrackMotionLibraryRemoveClipFromCart() => CurrentSerializer.TrackMotionLibraryRemoveClipFromCart();

        public void TrackMotionLibraryCartPanelOpened(string origin) => CurrentSerializer.TrackMotionLibraryCartPanelOpened(origin);
        
        public void TrackMotionLibraryCartPanelClosed() => CurrentSerializer.TrackMotionLibraryCartPanelClosed();
        
        public void TrackMotionLibraryCartPanelConfirmOrder() => CurrentSerializer.TrackMotionLibraryCartPanelConfirmOrder();
        
        public void TrackMotionLibraryCartPanelCheckout(CartAnalytics cart) => CurrentSerializer.TrackMotionLibraryCartPanelCheckout(cart);
        
        public void TrackMotionLibraryCartPanelTopup() => CurrentSerializer.TrackMotionLibraryCartPanelTopup();
        
        public void TrackMotionLibraryImportSingle() => CurrentSerializer.TrackMotionLibraryImportSingle();

        public void TrackMotionLibraryImportMultiple() => CurrentSerializer.TrackMotionLibraryImportMultiple();

        public void TrackMotionLibraryImportMultipleConfirmationOpen() => CurrentSerializer.TrackMotionLibraryImportMultipleConfirmationOpen();

        public void TrackMotionLibraryImportMultipleConfirmationCheckout(CartAnalytics cart) => CurrentSerializer.TrackMotionLibraryImportMultipleConfirmationCheckout(cart);
        
        /// <summary>
        /// Declared here in a different order from the serializer, which has no effect because each
        /// method forwards by name.
        /// </summary>
        public void TrackMotionLibraryImportMultipleConfirmationTopup() => CurrentSerializer.TrackMotionLibraryImportMultipleConfirmationTopup();

        public void TrackMotionLibraryUserProfileTopup() => CurrentSerializer.TrackMotionLibraryUserProfileTopup();
        
        public void TrackMotionLibraryImportMultipleConfirmationSkip() => CurrentSerializer.TrackMotionLibraryImportMultipleConfirmationSkip();

        public void TrackMotionLibraryNavigationCategories() => CurrentSerializer.TrackMotionLibraryNavigationCategories();

        public void TrackMotionLibraryNavigationPublishers() => CurrentSerializer.TrackMotionLibraryNavigationPublishers();

        public void TrackMotionLibraryNavigationLibrary() => CurrentSerializer.TrackMotionLibraryNavigationLibrary();

        public void TrackMotionLibraryNavigationCharacterSelection() => CurrentSerializer.TrackMotionLibraryNavigationCharacterSelection();

        public void TrackMotionLibraryNavigationLogo() => CurrentSerializer.TrackMotionLibraryNavigationLogo();

        public void TrackMotionLibraryCategoryClicked() => CurrentSerializer.TrackMotionLibraryCategoryClicked();
        
        public void TrackMotionLibraryPublisherClicked() => CurrentSerializer.TrackMotionLibraryPublisherClicked();

        public void TrackMotionLibraryPublisherWebsiteClicked(string url) => CurrentSerializer.TrackMotionLibraryPublisherWebsiteClicked(url);

        public void TrackMotionLibraryPublisherImdbClicked(string url) => CurrentSerializer.TrackMotionLibraryPublisherImdbClicked(url);
        
        public void TrackMotionLibraryCharacterChanged() => CurrentSerializer.TrackMotionLibraryCharacterChanged();

        public void TrackMotionLibraryShutdownState() => CurrentSerializer.TrackMotionLibraryShutdownState();
        
        public void TrackMotionLibraryFullPreviewOpen() => CurrentSerializer.TrackMotionLibraryFullPreviewOpen();

        public void TrackMotionLibraryFullPreviewAddToCart() => CurrentSerializer.TrackMotionLibraryFullPreviewAddToCart();

        public void TrackMotionLibraryFullPreviewImport() => CurrentSerializer.TrackMotionLibraryFullPreviewImport();

        public void TrackMotionLibraryFullPreviewClose() => CurrentSerializer.TrackMotionLibraryFullPreviewClose();

        public void TrackMotionLibraryOpenImportFolder(string origin) => CurrentSerializer.TrackMotionLibraryOpenImportFolder(origin);

        public void TrackMotionLibraryClickSearch() => CurrentSerializer.TrackMotionLibraryClickSearch();
        
        #endregion
        
        #region AccountMenu
        
        /// <summary>
        /// Account menu calls forward with no arguments, so the serializer gets only the fact that
        /// a click happened.
        /// </summary>
        public void TrackClickManageAccount() => CurrentSerializer.TrackClickManageAccount();

        public void TrackClickManageTeam() => CurrentSerializer.TrackClickManageTeam();
        
        public void TrackClickChangeTeam() => CurrentSerializer.TrackClickChangeTeam();
        
        public void TrackClickDocumentation() => CurrentSerializer.TrackClickDocumentation();
        
        public void TrackClickBilling() => CurrentSerializer.TrackClickBilling();

        public void TrackClickWhatsNew() => CurrentSerializer.TrackClickWhatsNew();
        
        public void TrackClickOrderHistory() => CurrentSerializer.TrackClickOrderHistory();
        
        public void TrackClickHelpAndCommunity() => CurrentSerializer.TrackClickHelpAndCommunity();
        
        /// <summary>
        /// Sits in the AccountMenu region here, though the serializer declares it under Filter; the
        /// expanded flag is forwarded unchanged.
        /// </summary>
        public void ToggleFilter(bool expanded) => CurrentSerializer.ToggleFilter(expanded);

        #endregion
    }
}
