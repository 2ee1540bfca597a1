using System.Linq;
using Jalvorix.MotionLibrary;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;

/// <summary>
/// What the motion library reads from the host program: the signed-in session (the
/// UserSessionVariable asset), the team the library's runtime watches, and the environment.
/// </summary>
internal static class GenesisUtilities
{
    public static UserSession Session => Resources.FindObjectsOfTypeAll<UserSessionVariable>().FirstOrDefault()?.Value;

    /// <summary>
    /// The Cognito id token; null when nobody is signed in.
    /// </summary>
    public static string GetToken()
    {
        return Session?.idToken;
    }

    public static string GetTeamId()
    {
        return MotionLibraryRuntime.I != null ? MotionLibraryRuntime.I.TeamId : "";
    }

    /// <summary>
    /// Matched against IMotionLibraryEnvironment.EnvironmentId by Env.
    /// </summary>
    public static string GetEnvironment()
    {
        return "production";
    }

    public static void OpenCheckout(string orderId, IMotionLibraryEnvironment environment)
    {
        Application.OpenURL(environment.CheckOutUrl(orderId));
    }
}
