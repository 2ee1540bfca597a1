/*
 * Runs the command API as a self-hosted Nancy server on localhost, controlled by three serialized
 * variables: port, API key and an on/off switch. Start launches the server only if the switch is
 * on, then subscribes to changes. A port or key change restarts the server, and toggling the
 * switch starts or stops it. Each start builds a new key container from the current key and a
 * bootstrapper that serves from the streaming assets path. The server is stopped when the
 * behaviour is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using Nancy;
using Nancy.TinyIoc;
using Nancy.Conventions;
using Nancy.Hosting.Self;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.API;
using System;

namespace Jalvorix.Smartsuit.Studio
{
    public class RemoteControl : StudioBehavior
    {
        [SerializeField]
        private IntVariable _port;

        [SerializeField]
        private StringVariable _apiKey;

        [SerializeField]
        private BoolVariable _commandApiOn;

        NancyHost _nancyHost;

        void Start()
        {
            base.Start();

            if (_commandApiOn.Value)
                StartWebServer(_port.Value);

            // RestartServer returns early while the API is off, so a key or port edited then is
            // only used at the next start.
            _port.OnChange.AddListener( (a) => RestartServer() );
            _apiKey.OnChange.AddListener((a) => RestartServer());

            _commandApiOn.OnChange.AddListener((val) => {
                if (val)
                    StartWebServer(_port.Value);
                else
                    StopServer();
            });
        }

        void RestartServer()
        {
            if (!_commandApiOn.Value)
                return;

            StopServer();
            StartWebServer(_port.Value);
        }

        void StartWebServer(int port)
        {
            try
            {
                // The key is read once per start, so a key change reaches requests only through
                // the restart wired up in Start.
                var keyProvider = new ApiKeyContainer(_apiKey.Value);
                Debug.Log("Creating nancy host");

                var config = new HostConfiguration
                {
                    UrlReservations = new UrlReservations() { CreateAutomatically = true },
                    AllowChunkedEncoding = false
                };

                // Setup rest interface
                _nancyHost = new NancyHost(new StudioRestBootstrapper(keyProvider, Application.streamingAssetsPath), config, new Uri("http://localhost:" + port));

                // Start the server .. and keep it running
                Debug.Log("Starting nancy host");
                _nancyHost.Start();
                Debug.Log("Web server running...");
            }
            catch (Exception e)
            {
                // A failed start, such as a port already in use, is only logged, and the behaviour
                // keeps running without a server.
                Debug.LogError("Failed to start server : " + e.Message + "\n" + e.StackTrace);
            }
        }

        void OnDestroy()
        {
            base.OnDestroy();
            StopServer();
        }

        void StopServer()
        {
            // The field stays null until a start has reached host creation, so stopping before any
            // start does nothing.
            if(_nancyHost != null)
            {
                Debug.Log("Stopping nancy");
                _nancyHost.Stop();
            }
        }
    }
}
