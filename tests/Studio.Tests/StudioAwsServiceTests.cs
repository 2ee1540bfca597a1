using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests
{
    [Collection("Player")]
    public class StudioAwsServiceTests
    {
        // A bucket on this machine: keeps the objects put into it and lists them back.
        sealed class BucketServer : System.IDisposable
        {
            readonly LocalHttpServer server;
            public readonly ConcurrentDictionary<string, string> Objects = new ConcurrentDictionary<string, string>();
            public string Url => server.Url;

            public BucketServer()
            {
                server = new LocalHttpServer(Serve);
            }

            void Serve(HttpListenerContext ctx)
            {
                var path = ctx.Request.Url.AbsolutePath;
                string reply = "";
                if (ctx.Request.HttpMethod == "PUT")
                {
                    Objects[path] = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    ctx.Response.AddHeader("ETag", "\"0\"");
                }
                else if (ctx.Request.HttpMethod == "GET")
                {
                    var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ListBucketResult xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Name>ml</Name><IsTruncated>false</IsTruncated>");
                    foreach (var key in Objects.Keys)
                    {
                        xml.Append("<Contents><Key>" + key.Substring("/ml/".Length) + "</Key><Size>1</Size></Contents>");
                    }
                    reply = xml.Append("</ListBucketResult>").ToString();
                    ctx.Response.ContentType = "application/xml";
                }
                LocalHttpServer.Reply(ctx, reply);
            }

            public void Dispose()
            {
                server.Dispose();
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task AnMlcsvUploadedToTheBucketIsListedBack()
        {
            Player.Reset();
            using var server = new BucketServer();
            var service = new GameObject("Aws").AddComponent<StudioAwsService>();
            service.S3BucketName = "ml";
            service.S3ServiceURL = server.Url;
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mlcsv");
            File.WriteAllText(file, "t,x\n0,1\n");

            Assert.True(await service.PostObject("take.mlcsv", file));
            Assert.Contains("0,1", server.Objects["/ml/take.mlcsv"]);

            List<string> keys = null;
            service.GetObjects(list => keys = list);
            for (int i = 0; i < 400 && keys == null; i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
            Assert.Equal(new[] { "take.mlcsv" }, keys);
        }
    }
}
