using System;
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
        [Fact]
        public void WithoutASessionNoSeatIsGrantedAndOnlyAFailedRevokeOfAnotherDeviceIsShown()
        {
            Player.Reset();
            var storesGo = new GameObject("Stores");
            storesGo.SetActive(false);
            Wire(storesGo.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { ScriptableObject.CreateInstance<StoreUserSession>() });
            storesGo.SetActive(true);

            var session = ScriptableObject.CreateInstance<UserSessionVariable>();
            session.Value = new UserSession();
            var go = new GameObject("Devices");
            go.SetActive(false);
            var devices = go.AddComponent<UserDevicesManager>();
            FillAssets(devices);
            devices.session = session;
            devices.appSync.session = session;
            devices.appSync.Init("localhost");
            devices.teamsData.Add(new RmpTeam { team_id = "team-1", name = "Motion", type = "TEAM" });
            devices.showErrorsSeconds = 0.1f;
            Wire(devices, "_onNoDeviceAccess", new UnityEngine.Events.UnityEvent());
            Wire(devices, "_onRevokeRequest", new UnityEngine.Events.UnityEvent());
            go.SetActive(true);
            Player.Tick(0.02f);

            devices.currentTeamId.Value = "team-1";
            devices.invokeDeviceVariable.Value = true;
            devices.deviceIdToRevoke.Value = "this_device";
            Player.Tick(0.02f);
            Assert.False(devices.invokeDeviceVariable.Value);
            Assert.Equal(0, devices.userDevicesData.Count);
            Assert.False(devices.showTeamSelectionPanel.Value);
            Assert.Equal("", devices.deviceAccessError.Value);

            devices.deviceIdToRevoke.Value = "other-device";
            Assert.Equal("Failed to revoke device. Please check your internet connection", devices.deviceAccessError.Value);
            for (int i = 0; i < 100 && devices.deviceAccessError.Value != ""; i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
            Assert.Equal("", devices.deviceAccessError.Value);
        }
    }
}
