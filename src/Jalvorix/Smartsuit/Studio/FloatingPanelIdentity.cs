/*
 * Numeric identifiers that panels report through their Identity property. Related panels share a
 * block of ten, such as 0 to 3 for virtual production, 40 to 44 for account and device prompts,
 * and 220 to 228 plus 240 for the motion library. Values are assigned explicitly, so they do not
 * follow declaration order.
 */
namespace Jalvorix.Smartsuit.Studio
{
    public enum FloatingPanelIdentity
    {
        /// <summary>
        /// The only negative value; JustaFloatingPanel reports it for a panel without its own
        /// identity.
        /// </summary>
        NONE = -1,
        VIRTUAL_PRODUCTION_FLOATING_PANEL = 0,
        VIRTUAL_PRODUCTION_SETTINGS_FLOATING_PANEL = 1,
        VIRTUAL_PRODUCTION_PROFILE_DROPDOWN_SELECT = 2,
        VIRTUAL_PRODUCTION_MINI_PANEL = 3,

        VIDEO_REFERENCE_FLOATING_PANEL = 10,
        VIDEO_REFERENCE_SETTINGS_FLOATING_PANEL = 11,
        HEADER_MENU_SETTINGS = 20,
        HEADER_MENU_MAIN = 21,
        NEW_VERSION_POPUP = 30,
        /// <summary>
        /// Listed here but numbered 111, next to CONTROL_PANEL, not in the 10 to 11 block above it.
        /// </summary>
        SCENE_OVERVIEW_SETTINGS_FLOATING_PANEL = 111,

        USER_INFO_DROPDOWN = 40,
        TEAM_SELECTION_PANEL = 41,
        USER_DEVICE_PANEL = 42,
        REVOKE_DEVICE_PROMPT = 43,
        ANALYTICS_CONSENT = 44,

        HUB_UPGRADE_BY_STEP = 50,
        GYRO_BIAS_UPGRADE = 51,

        GRAPH_PANEL = 60,

        FACE_DEBUG = 70,
        REMOTE_PANEL = 71,

        CMD_PANEL = 80,
        ACTIVITY_PANEL = 90,
        PROJECT_PROFILES_POPUP = 91,
        EXPORT_PANEL = 100,
        CONTROL_PANEL = 110,
        NOTIFICATION_RIGHT_PANEL = 120,
        NOTIFICATION_LEFT_PANEL = 121,
        ACTOR_ACTIONS_POPUP_PANEL = 130,
        PLAYBACK_TOOL_SPEED_PANEL = 140,
        USB_SETTINGS_PANEL = 150,
        USB_UPGRADE_PANEL = 151,
        CALIBRATION_POSES_PICK_PANEL = 160,
        LIVE_PANEL = 170,
        MODAL_PANEL = 180,
        ABOUT_PANEL = 190,
        EXPLORER_CONTEXT_MENU = 200,
        REGION_TIMELINE_OPTIONS_PANEL = 210,

        MOTION_LIBRARY = 220,
        MOTION_LIBRARY_CATEGORIES_POPUP = 221,
        MOTION_LIBRARY_SUB_CATEGORIES_POPUP = 222,
        MOTION_LIBRARY_MOTIONS_POPUP = 223,
        MOTION_LIBRARY_SEARCH_SUGGESTIONS_PANEL = 224,
        MOTION_LIBRARY_CART_POPUP = 225,
        MOTION_LIBRARY_FULLPREVIEW_DETAILS = 226,
        MOTION_LIBRARY_IMPORT_CONFIRMATION_PANEL = 227,
        MOTION_LIBRARY_MINIMIZED_HEADER_POPUP = 228,
        MOTION_LIBRARY_IMPORT_PROJECTS_POPUP = 240,

        ONBOARDING_PANEL = 300
    }
}
