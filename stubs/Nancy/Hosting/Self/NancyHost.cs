// Stand-in for Nancy 1.x's self host (NancyHost, HostConfiguration, UrlReservations) on System.Net.HttpListener; requests are served on pool threads.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Nancy.Hosting.Self
{
    public class UrlReservations
    {
        /// <summary>
        /// HttpListener here needs no URL reservation, so there is nothing to create.
        /// </summary>
        public bool CreateAutomatically { get; set; }
    }

    public class HostConfiguration
    {
        public HostConfiguration()
        {
            UrlReservations = new UrlReservations();
            AllowChunkedEncoding = true;
        }

        public UrlReservations UrlReservations { get; set; }

        public bool AllowChunkedEncoding { get; set; }
    }

    public class NancyHost
    {
        private readonly DefaultNancyBootstrapper bootstrapper;
        private readonly HostConfiguration configuration;
        private readonly Uri[] baseUris;
        private HttpListener listener;
        private NancyEngine engine;

        public NancyHost(DefaultNancyBootstrapper bootstrapper, HostConfiguration configuration, params Uri[] baseUris)
        {
            this.bootstrapper = bootstrapper;
            this.configuration = configuration ?? new HostConfiguration();
            this.baseUris = baseUris;
        }

        public void Start()
        {
            engine = new NancyEngine(bootstrapper);
            var newListener = new HttpListener();
            foreach (var uri in baseUris)
            {
                // As Nancy's self host, a localhost URI listens on every host name.
                var prefix = uri.ToString().Replace("://localhost", "://+");
                newListener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            }
            newListener.Start();
            listener = newListener;
            // Off the caller's synchronization context, so requests never wait for the caller's thread.
            Task.Run(() => Listen(newListener));
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        private async Task Listen(HttpListener current)
        {
            while (true)
            {
                HttpListenerContext http;
                try
                {
                    http = await current.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return; // the listener was stopped
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(http));
            }
        }

        private void Serve(HttpListenerContext http)
        {
            try
            {
                var body = new MemoryStream();
                http.Request.InputStream.CopyTo(body);
                body.Position = 0;
                // In this stub only the method, the unescaped path and the body reach Nancy, so
                // the query string and the headers are dropped, while Nancy's self host passes on
                // the full URL and the headers.
                var request = new Request(http.Request.HttpMethod, Uri.UnescapeDataString(http.Request.Url.AbsolutePath), body);
                var response = engine.HandleRequest(request).Response;

                var contents = new MemoryStream();
                response.Contents(contents);
                http.Response.StatusCode = (int)response.StatusCode;
                http.Response.ContentType = response.ContentType;
                foreach (var header in response.Headers)
                    http.Response.Headers[header.Key] = header.Value;
                if (configuration.AllowChunkedEncoding)
                    http.Response.SendChunked = true;
                else
                    http.Response.ContentLength64 = contents.Length;
                contents.WriteTo(http.Response.OutputStream);
                http.Response.Close();
            }
            catch (Exception)
            {
                try
                {
                    http.Response.Abort();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
