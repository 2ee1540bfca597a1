/*
 * A minimal HTTP server on a free loopback port for the tests. A background thread accepts
 * requests one at a time and passes each to the handler; Body and Reply are helpers for reading a
 * request and answering it.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Studio.Tests
{
    // A web server the tests start on 127.0.0.1: each request goes to the handler on a pool thread.
    sealed class LocalHttpServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public LocalHttpServer(Action<HttpListenerContext> handle)
        {
            // Binding a TCP listener to port 0 finds a free port, and stopping it frees that port
            // for HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // A background thread does not keep the test process alive.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContext throws once Dispose closes the listener, which ends the loop.
                    try { ctx = listener.GetContext(); } catch { return; }
                    handle(ctx);
                }
            }) { IsBackground = true }.Start();
        }

        public static string Body(HttpListenerContext ctx) => new StreamReader(ctx.Request.InputStream).ReadToEnd();

        public static void Reply(HttpListenerContext ctx, string text)
        {
            var body = Encoding.UTF8.GetBytes(text);
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            // Closing the response sends it to the client.
            ctx.Response.Close();
        }

        public void Dispose() => listener.Close();
    }
}
