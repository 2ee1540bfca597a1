/*
 * Checks how UserDevicesManager grants or denies this machine a seat on a team. With an empty
 * session, asking for a seat loads nothing and raises no error, revoking "this_device" is ignored,
 * and revoking another device shows a connection error that clears after showErrorsSeconds. With a
 * local GraphQL server whose team list has one seat, held by another computer, the manager raises
 * _onNoDeviceAccess once and asks for the team selection panel. Manager builds the store warehouse
 * and then the manager, and activates each one only after it is wired. The second test points
 * WebRedirect.Host at its server and restores it in finally.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Cloud
{
    [Collection("Player")]
    public class DeviceSeatTests
    {
        /// <summary>
        /// The warehouse holding a StoreUserSession is activated before the devices object is
        /// created. The manager gets the given session, an AppSync client started on "localhost",
        /// and team-1 in teamsData.
        /// </summary>
        static UserDevicesManager Manager(UserSessionVariable session)
        {
            var storesGo = new GameObject("Stores");
            storesGo.SetActive(false);
            Wire(storesGo.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { ScriptableObject.CreateInstance<StoreUserSession>() });
            storesGo.SetActive(true);
            var go = new GameObject("Devices");
            go.SetActive(false);
            var devices = go.AddComponent<UserDevicesManager>();
            FillAssets(devices);
            devices.session = session;
            devices.appSync.session = session;
            devices.appSync.Init("localhost");
            devices.teamsData.Add(new RmpTeam { team_id = "team-1", name = "Motion", type = "TEAM" });
            // Both private events are given fresh UnityEvents so that the manager can invoke them
            // and tests can listen.
            Wire(devices, "_onNoDeviceAccess", new UnityEngine.Events.UnityEvent());
            Wire(devices, "_onRevokeRequest", new UnityEngine.Events.UnityEvent());
            go.SetActive(true);
            Player.Tick(0.02f);
            return devices;
        }

        [Fact]
        public void WithoutASessionNoSeatIsGrantedAndOnlyAFailedRevokeOfAnotherDeviceIsShown()
        {
            Player.Reset();
            var session = ScriptableObject.CreateInstance<UserSessionVariable>();
            session.Value = new UserSession();
            var devices = Manager(session);
            // Errors are shown for 0.1 s, so the clearing loop below finishes within a few ticks.
            devices.showErrorsSeconds = 0.1f;

            devices.currentTeamId.Value = "team-1";
            devices.invokeDeviceVariable.Value = true;
            devices.deviceIdToRevoke.Value = "this_device";
            Player.Tick(0.02f);
            // The request flag is reset to false after one tick, and with no user id no device
            // list is loaded.
            Assert.False(devices.invokeDeviceVariable.Value);
            Assert.Equal(0, devices.userDevicesData.Count);
            Assert.False(devices.showTeamSelectionPanel.Value);
            Assert.Equal("", devices.deviceAccessError.Value);

            devices.deviceIdToRevoke.Value = "other-device";
            // The error is asserted with no tick in between, so it is set as soon as the value
            // changes.
            Assert.Equal("Failed to revoke device. Please check your internet connection", devices.deviceAccessError.Value);
            // Waits at most 100 ticks for the timed error to clear.
            for (int i = 0; i < 100 && devices.deviceAccessError.Value != ""; i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
            Assert.Equal("", devices.deviceAccessError.Value);
        }

        [Fact]
        public void ATeamWhoseDeviceListIsFullWithoutThisDeviceDeniesTheSeat()
        {
            Player.Reset();
            // The team's device list on this machine: one seat, taken by another computer.
            var server = new LocalHttpServer(ctx => LocalHttpServer.Reply(ctx, LocalHttpServer.Body(ctx).Contains("listUserDevices")
                ? "{\"data\":{\"listUserDevices\":[{\"user_id\":\"user-1\",\"team_id\":\"team-1\",\"device_limit\":1,\"devices\":[{\"device_id\":\"other-computer\"}]}]}}"
                : "{\"errors\":[{\"message\":\"not here\"}]}"));
            var host = WebRedirect.Host;
            WebRedirect.Host = server.Url;
            try
            {
                // A recorder that is not capturing: losing the seat stops capture.
                var recorderGo = new GameObject("Recorder");
                recorderGo.SetActive(false);
                // The recorder is assigned to the static SuitDataRecorder.I while its object stays
                // inactive, so it is never capturing.
                SuitDataRecorder.I = recorderGo.AddComponent<SuitDataRecorder>();
                var session = ScriptableObject.CreateInstance<UserSessionVariable>();
                session.Value = new UserSession();
                var devices = Manager(session);
                int denied = 0;
                ((UnityEngine.Events.UnityEvent)Get(devices, "_onNoDeviceAccess")).AddListener(() => denied++);
                devices.currentTeamId.Value = "team-1";
                // The team is chosen before this assignment, so the sign-in brings a user id and
                // token for a team that is already set.
                session.Value = new UserSession { userId = "user-1", accessToken = "token" };
                for (int i = 0; i < 400 && denied == 0; i++)
                {
                    Player.Tick(0.02f);
                    Thread.Sleep(5);
                }
                // Exactly one denial, the fetched team entry is kept, and the team selection panel
                // is requested.
                Assert.Equal(1, denied);
                Assert.Equal(1, devices.userDevicesData.Count);
                Assert.True(devices.showTeamSelectionPanel.Value);
            }
            finally
            {
                WebRedirect.Host = host;
                server.Dispose();
            }
        }
    }
}
