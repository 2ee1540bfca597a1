using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Networking;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests
{
    /// <summary>
    /// The REST remote control as the program joins it: RemoteControl starts the Nancy host with
    /// StudioRestBootstrapper, whose container hands the recorder, MainThread and the API key to
    /// StudioRestAPIv1. The port variable points the host at a free port on this machine; requests
    /// go to its address, 127.0.0.1, not to the name localhost the host is started with.
    /// </summary>
    [Collection("Player")]
    public class RemoteControlTests : IDisposable
    {
        const string Key = "test-key";
        readonly int port = FreePort();
        readonly HttpClient http = new HttpClient();
        readonly List<GameObject> objects = new List<GameObject>();
        readonly SuitDataRecorder recorder;
        readonly SmartsuitReceiver receiver;
        readonly ActorsManager actors;

        public RemoteControlTests()
        {
            // The suit network and the actors, which the host's container hands to the suit commands.
            (receiver, _, actors) = Suit.SuitNetworkTests.StartStudio();
            actors.inputData = ScriptableObject.CreateInstance<StudioInputData>();
            Scene.FillAssets(actors.inputData);
            Add<MainThread>("MainThread", c => { });
            recorder = Add<SuitDataRecorder>("Recorder", c => { });
            Scene.Wire(recorder, "canRecord", new BoolReference { constantValue = true });
            var bodyStore = ScriptableObject.CreateInstance<StoreBodyModel>();
            bodyStore.profiles = ScriptableObject.CreateInstance<DataSourceBodyProfiles>();
            Add<StoreWarehouse>("Stores", c => Scene.Wire(c, "stores", new SourceStore[] { bodyStore }));
            Add<RemoteControl>("RemoteControl", c =>
            {
                Scene.Wire(c, "_port", Variable<IntVariable, int>(port));
                Scene.Wire(c, "_apiKey", Variable<StringVariable, string>(Key));
                Scene.Wire(c, "_commandApiOn", Variable<BoolVariable, bool>(true));
            });
            Player.Tick(0.02f); // Start: the host begins listening
        }

        public void Dispose()
        {
            foreach (var o in objects)
                UnityEngine.Object.DestroyImmediate(o);
            http.Dispose();
        }

        [Fact]
        public void AcknowledgesTheKeyWithCorsHeaders()
        {
            var (status, body, reply) = Send(HttpMethod.Get, "/v1/" + Key);

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Contains("\"response_code\":\"OK\"", body);
            Assert.Equal("*", reply.Headers.GetValues("Access-Control-Allow-Origin").Single());
        }

        [Fact]
        public void ClientRouteServesTheViewUnderStreamingAssets()
        {
            var (status, body, _) = Send(HttpMethod.Get, "/v1/" + Key + "/client");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Contains("Studio remote control", body);
        }

        [Fact]
        public void RecordingStartReachesTheRecorderOnTheMainThread()
        {
            var (status, _, _) = Send(HttpMethod.Post, "/v1/" + Key + "/recording/start", "{\"filename\":\"take-api\"}");

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.False(recorder.IsRecording()); // queued for the main thread, not run yet
            Player.Tick(0.02f);
            Assert.True(recorder.IsRecording());
        }

        [Fact]
        public void WrongKeyAnswersNotFoundThroughTheStatusCodeHandler()
        {
            var (status, body, _) = Send(HttpMethod.Get, "/v1/wrong-key");

            Assert.Equal(HttpStatusCode.NotFound, status);
            Assert.Contains("INVALID_REQUEST", body);
        }

        [Fact]
        public void IntentionalErrorIsCaughtByTheCommandBase()
        {
            // The base handler turns the exception into a 406; the status code handler lets that code pass.
            var (status, body, _) = Send(HttpMethod.Get, "/v1/intentional/server/error");

            Assert.Equal(HttpStatusCode.NotAcceptable, status);
            Assert.Contains("UNEXPECTED_ERROR", body);
        }

        // The restart names another suit than the live one.
        [Fact]
        public void RestartOfASuitThatIsNotOnlineNamesRestart()
        {
            GoLive();

            var (status, body, _) = Send(HttpMethod.Post, "/v1/" + Key + "/restart", "{\"smartsuit\":\"XYZ\"}");

            Assert.Equal(HttpStatusCode.NotAcceptable, status);
            Assert.Contains("cannot restart. the requested suit is not online", body);
        }

        // A profile that is not stored is refused, not answered OK while the suit keeps its body.
        [Fact]
        public void BodyModelWithAnUnknownProfileIsRefused()
        {
            GoLive();

            var (status, body, _) = Send(HttpMethod.Post, "/v1/" + Key + "/bodymodel", "{\"profile\":\"Nobody\"}");

            Assert.Equal(HttpStatusCode.NotAcceptable, status);
            Assert.Contains("Profile Nobody not found", body);
        }

        // One suit streams and is paired into a bin, so it is live.
        void GoLive()
        {
            using (var suit = new UdpClient())
            {
                for (int i = 0; i < 400 && actors.GetLiveCount() == 0; i++)
                {
                    var frame = Suit.SuitNetworkTests.SuitFrame("ABC", (uint)(i * 10000));
                    suit.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, receiver.portRangeStart));
                    if (actors.GetLiveByName("ABC") is SmartsuitStudioActor actor && actor.Parent == null)
                        new Bin(BodyModel.Default()).AddChild(actors.liveActorsData.Find("ABC"));
                    System.Threading.Thread.Sleep(2);
                    Player.Tick(0.1f);
                }
            }
        }

        (HttpStatusCode, string, HttpResponseMessage) Send(HttpMethod method, string path, string content = null)
        {
            var request = new HttpRequestMessage(method, "http://127.0.0.1:" + port + path);
            if (content != null)
                request.Content = new StringContent(content);
            var reply = http.Send(request);
            using var reader = new StreamReader(reply.Content.ReadAsStream());
            return (reply.StatusCode, reader.ReadToEnd(), reply);
        }

        T Add<T>(string name, Action<T> setUp) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            setUp(component);
            go.SetActive(true);
            objects.Add(go);
            return component;
        }

        static TV Variable<TV, T>(T value) where TV : Variable<T>
        {
            var variable = ScriptableObject.CreateInstance<TV>();
            variable.Value = value;
            return variable;
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
