using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Jalvorix.Smartsuit.Studio;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Live
{
    [Collection("Player")]
    public class RemoteControlTests
    {
        [Fact]
        public void CommandApiAnswersOnLocalhostOnlyUnderItsKey()
        {
            Player.Reset();
            int port;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();

            // The body-profile store the API serves from, as the scene's warehouse holds it.
            var warehouse = new GameObject("StoreWarehouse");
            warehouse.SetActive(false);
            var store = ScriptableObject.CreateInstance<StoreBodyModel>();
            store.profiles = ScriptableObject.CreateInstance<DataSourceBodyProfiles>();
            Scene.Wire(warehouse.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { store });
            warehouse.SetActive(true);

            var go = new GameObject("RemoteControl");
            go.SetActive(false);
            var remote = go.AddComponent<RemoteControl>();
            Scene.FillAssets(remote);
            ((IntVariable) Scene.Get(remote, "_port")).Value = port;
            ((StringVariable) Scene.Get(remote, "_apiKey")).Value = "key1";
            ((BoolVariable) Scene.Get(remote, "_commandApiOn")).Value = true;
            go.SetActive(true);
            Player.Tick(0.02f);

            using var http = new HttpClient();
            var ok = http.GetAsync($"http://localhost:{port}/v1/key1").Result;
            Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
            Assert.Equal("*", string.Join(",", ok.Headers.GetValues("Access-Control-Allow-Origin")));
            var body = JObject.Parse(ok.Content.ReadAsStringAsync().Result);
            Assert.Equal("OK", (string) body["response_code"]);
            Assert.Equal("v1", (string) body["description"]);

            var wrongKey = http.GetAsync($"http://localhost:{port}/v1/other").Result;
            Assert.NotEqual(HttpStatusCode.OK, wrongKey.StatusCode);
            Player.Reset();
        }
    }
}
