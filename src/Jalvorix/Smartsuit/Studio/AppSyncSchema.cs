/*
 * Holds the GraphQL text for queries, mutations and subscriptions. Queries and mutations are
 * compile-time constants that take their arguments as variables. Subscriptions are built per call,
 * with their arguments quoted into the text. The selection sets come from four private field
 * lists, so editing one of them changes every operation built on it.
 */
namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The GraphQL documents AppSyncApi and PublicAppSyncApi send. Field names match the Rmp* records
    /// the replies are read into; subscriptions keep the "subscription { name(" form that
    /// AppSyncApi reads the subscription name from.
    /// </summary>
    public static class AppSyncSchema
    {
        /// <summary>
        /// Shared by ListMyTeams and the three team subscriptions, so a field added here reaches
        /// all four.
        /// </summary>
        const string TeamFields = "team_id name type created_at deleted_at deleted created_by users rmp_members rmp_billing_admins rmp_owners rmp_creators rmp_viewers";
        /// <summary>
        /// Shared by ListUserDevices, both device access mutations and OnChangedDeviceAccess.
        /// </summary>
        const string UserDevicesFields = "user_id team_id device_limit devices { device_id device_name time_invoked }";
        /// <summary>
        /// Used by both RevokeDeviceRequest and OnRevokeDeviceRequest.
        /// </summary>
        const string RevokeRequestFields = "user_id team_id device_id time";
        /// <summary>
        /// Used by ListActiveSubscriptions and, behind team_id, by the seat change and subscription
        /// change subscriptions.
        /// </summary>
        const string SubscriptionFields = "id billing_cycle_anchor cancel_at_period_end cancel_at current_period_end current_period_start plan { id product interval interval_count currency amount } quantity status trial_end latest_invoice";

        public static class Queries
        {
            /// <summary>
            /// Queries and mutations name their variables, which are sent beside the text; a !
            /// marks a variable that must be given.
            /// </summary>
            public const string GetLicense = "query GetLicense($page: Int, $limit: Int, $tornado: Int) { getLicense(page: $page, limit: $limit, tornado: $tornado) }";
            public const string ListMyTeams = "query ListMyTeams { listMyTeams { " + TeamFields + " } }";
            public const string ListUserDevices = "query ListUserDevices($team_id: String) { listUserDevices(team_id: $team_id) { " + UserDevicesFields + " } }";
            /// <summary>
            /// This query has no selection set, so the reply is a single scalar value;
            /// StartProTrial is the same.
            /// </summary>
            public const string GetUsedTrials = "query GetUsedTrials { getUsedTrials }";
            public const string GetActiveSubscriptions = "query ListActiveSubscriptions($team_id: String) { listActiveSubscriptions(team_id: $team_id) { " + SubscriptionFields + " } }";
            public const string GetCurrentStudioVersion = "query GetCurrentStudioOSVersion($platform: String!) { getCurrentStudioOSVersion(platform: $platform) { major minor patch release } }";
            public const string GetPasswordPolicy = "query GetPasswordPolicy { getPasswordPolicy { MinimumLength RequireUppercase RequireLowercase RequireNumbers RequireSymbols } }";
        }

        public static class Mutations
        {
            public const string InvokeDeviceAccess = "mutation InvokeDeviceAccess($team_id: String!, $device_id: String!, $device_name: String) { invokeDeviceAccess(team_id: $team_id, device_id: $device_id, device_name: $device_name) { " + UserDevicesFields + " } }";
            public const string RevokeDeviceAccess = "mutation RevokeDeviceAccess($team_id: String!, $device_id: String!) { revokeDeviceAccess(team_id: $team_id, device_id: $device_id) { " + UserDevicesFields + " } }";
            public const string RevokeDeviceRequest = "mutation RevokeDeviceRequest($team_id: String!, $device_id: String!) { revokeDeviceRequest(team_id: $team_id, device_id: $device_id) { " + RevokeRequestFields + " } }";
            public const string StartProTrial = "mutation StartTrialSubscriptions($team_id: String) { startTrialSubscriptions(team_id: $team_id) }";
        }

        /// <summary>
        /// Arguments are written into the document, since a subscription is matched by its text.
        /// </summary>
        public static class Subscriptions
        {
            static string Subscription(string name, string args, string fields)
            {
                // For example, name onTeamChange with args team_id: "t1" gives subscription {
                // onTeamChange(team_id: "t1") { fields } }, with no operation name and no
                // variables.
                return "subscription { " + name + "(" + args + ") { " + fields + " } }";
            }

            static string Arg(string name, string value)
            {
                // Backslashes are doubled before quotes are escaped, so the backslash added in
                // front of a quote is not doubled again: a"b becomes user_id: "a\"b". A null value
                // is written as an empty quoted string.
                return name + ": \"" + value?.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            }

            public static string OnChangedDeviceAccess(string userId)
            {
                return Subscription("onChangedDeviceAccess", Arg("user_id", userId), UserDevicesFields);
            }

            public static string OnRevokeDeviceRequest(string userId, string deviceId)
            {
                // The two arguments are joined with a comma inside one pair of parentheses.
                return Subscription("onRevokeDeviceRequest", Arg("user_id", userId) + ", " + Arg("device_id", deviceId), RevokeRequestFields);
            }

            public static string OnCreateLeaveTeam(string userId)
            {
                return Subscription("onCreateLeaveTeam", Arg("user_id", userId), TeamFields);
            }

            public static string OnAddTeamUser(string userId)
            {
                return Subscription("onAddTeamUser", Arg("user_id", userId), TeamFields);
            }

            public static string OnTeamChange(string teamId)
            {
                return Subscription("onTeamChange", Arg("team_id", teamId), TeamFields);
            }

            public static string OnAddonSeatChange(string teamId)
            {
                // team_id is requested in front of the subscription fields, which
                // ListActiveSubscriptions does not request.
                return Subscription("onAddonSeatChange", Arg("team_id", teamId), "team_id " + SubscriptionFields);
            }

            public static string OnSubscriptionChange(string teamId)
            {
                return Subscription("onSubscriptionChange", Arg("team_id", teamId), "team_id " + SubscriptionFields);
            }
        }
    }
}
