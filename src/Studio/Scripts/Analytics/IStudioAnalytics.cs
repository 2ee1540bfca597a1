/*
 * Declares the contract an analytics back end implements for studio events, covering app
 * lifecycle, feature and filter state, inputs, created and deleted objects, exports and the Motion
 * Library panel. Every member returns void, so a caller gets nothing back and cannot tell whether
 * an event was sent. Most members take no arguments, so the implementation has to read any state
 * it reports. The rest hand over the event's object, such as a cart, recording, project or body
 * model.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Usb;
using Jalvorix.Smartsuit;
using static Jalvorix.Smartsuit.Studio.ActorTPoser;
using NorreNix;

namespace Studio.Scripts.Analytics
{
    public interface IStudioAnalytics
    {
        // App Events
        void TrackStudioLaunched();
        /// <summary>
        /// Takes the sign-up email as a plain string; the interface sets no format or null rule for
        /// it.
        /// </summary>
        void TrackSignUp(string email);
        void TrackSessionStarted();
        void TrackSessionEnded();
        void TrackSignOut();

        // Active features
        void TrackActivePremiumFeatures();
        void TrackActiveStudioLiveFeatures();
        void TrackActiveFilters();
        void TrackActiveInputs();
        void TrackStoredBodyProfiles();
        void TrackStoredRecordings();
        void TrackStoredProjects();

        // Manual features
        void TrackCalibration(CalibrationStruct calibration);
        void TrackDataExport(ExportEvent export);
        void TrackPremiumFeatureAction(FeatureType feature);
        void TrackFaceAction();
        void TrackVideoReferenceAction();
        void TrackLiveFilterAction(int index);

        // Filter Actions
        void TrackPlaybackFilterEnabled(FilterStruct filter);
        /// <summary>
        /// Enabled takes a FilterStruct but Disabled takes a Filter, so a caller needs a different
        /// object for each half of one toggle.
        /// </summary>
        void TrackPlaybackFilterDisabled(Filter filter);

        // Studio-Live Feature Events
        void TrackStudioLiveFeatureEnabled(string feature);
        void TrackStudioLiveFeatureDisabled(string feature);

        // Input Events
        void TrackInputConnected(InputSource input, string id);
        void TrackInputDisconnected(InputSource input);
        void TrackLocalSettings(LocalSettings localSettings);
        void TrackSuitHubEvent(HubEvent hubEvent);
        void TrackTeamSelection();

        // Object Creation
        void TrackProjectCreated(Solution project);
        void TrackProjectDeleted(Solution project);

        // Recording Creation
        void TrackRecordingCreated(RecInfo recording);
        /// <summary>
        /// Unlike TrackRecordingCreated, this passes no recording, so the implementation is not
        /// told which recording was removed.
        /// </summary>
        void TrackRecordingDeleted();

        // Body Profile Events
        void TrackBodyProfileAdded(BodyModel bodyModel);
        void TrackBodyProfileDeleted(BodyModel bodyModel);

        // Generic Events
        void TrackGenericEvent(string eventName, string data);

        // Termination
        void TrackStudioExited();
        void TrackTest();

        // user related
        void SetUserInfo();

        // general info 
        void SetExplicitOptIn();

        void TrackExportFps();

        void TrackExportCsvAngularVelocity();
        void TrackExportCsvVelocity();

        void TrackExportCsvAngularAcceleration();
        void TrackExportCsvAcceleration();

        // Motion Library panel
        void TrackMotionLibraryWindowOpened();
        void TrackMotionLibraryWindowClosed();
        void TrackMotionLibrarySearch();
        void TrackMotionLibrarySearchPage();
        void TrackMotionLibraryLibraryPage();
        void TrackMotionLibraryFilterCategoryChange();

        void TrackMotionLibraryFilterSubCategoryChange();

        void TrackMotionLibraryFilterGenderMaleChanged();

        void TrackMotionLibraryFilterGenderFemaleChanged();

        void TrackMotionLibraryFilterGenderLoopChanged();
        void TrackMotionLibrarySortingChanged();

        void TrackMotionLibraryClearAllFilters();

        void TrackMotionLibraryAddClipToCart();
        void TrackMotionLibraryRemoveClipFromCart();
        /// <summary>
        /// Takes an origin string for where the panel was opened; the interface sets no allowed
        /// values for it.
        /// </summary>
        void TrackMotionLibraryCartPanelOpened(string origin);

        void TrackMotionLibraryCartPanelClosed();

        void TrackMotionLibraryCartPanelConfirmOrder();

        /// <summary>
        /// CartAnalytics computes TotalPrice from its items at read time, so an implementation that
        /// reads it after the list has changed sees the new total.
        /// </summary>
        void TrackMotionLibraryCartPanelCheckout(CartAnalytics cart);

        void TrackMotionLibraryCartPanelTopup();

        void TrackMotionLibraryImportSingle();

        void TrackMotionLibraryImportMultiple();

        void TrackMotionLibraryImportMultipleConfirmationOpen();

        /// <summary>
        /// Takes the same cart type as the panel checkout, so both checkout paths report items and
        /// total in the same way.
        /// </summary>
        void TrackMotionLibraryImportMultipleConfirmationCheckout(CartAnalytics cart);

        void TrackMotionLibraryImportMultipleConfirmationTopup();

        void TrackMotionLibraryUserProfileTopup();

        void TrackMotionLibraryImportMultipleConfirmationSkip();

        void TrackMotionLibraryNavigationCategories();
        void TrackMotionLibraryNavigationPublishers();
        void TrackMotionLibraryNavigationLibrary();
        void TrackMotionLibraryNavigationCharacterSelection();
        void TrackMotionLibraryNavigationLogo();

        void TrackMotionLibraryCategoryClicked();

        void TrackMotionLibraryPublisherClicked();

        void TrackMotionLibraryPublisherWebsiteClicked(string url);

        void TrackMotionLibraryPublisherImdbClicked(string url);

        void TrackMotionLibraryCharacterChanged();

        void TrackMotionLibraryShutdownState();

        void TrackMotionLibraryFullPreviewOpen();

        void TrackMotionLibraryFullPreviewAddToCart();

        void TrackMotionLibraryFullPreviewImport();

        void TrackMotionLibraryFullPreviewClose();
        
        void TrackMotionLibraryOpenImportFolder(string origin);

        void TrackMotionLibraryClickSearch();

        void TrackClickManageAccount();
        void TrackClickDocumentation();
        void TrackClickChangeTeam();
        void TrackClickManageTeam();
        void TrackClickBilling();
        void TrackClickWhatsNew();
        void TrackClickOrderHistory();
        void TrackClickHelpAndCommunity();
        
        /// <summary>
        /// This is the only member not named Track or Set, and one call handles both expanded and
        /// collapsed through the bool.
        /// </summary>
        void ToggleFilter(bool expanded);
    }
}
