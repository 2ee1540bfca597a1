using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests
{
    [Collection("Player")]
    public class StudioAwsServiceTests
    {
        // A bucket on this machine: keeps the objects put into it, hands them out and lists them back.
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
                else if (ctx.Request.HttpMethod == "GET" && Objects.TryGetValue(path, out var stored))
                {
                    reply = stored;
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

        // The S3 panel's download saves the bucket's model into the program's
        // StreamingAssets/Studio/Models, where the models are read, and the row leaves "downloading".
        [Fact]
        public void ADownloadedModelLandsInTheProgramsModelsFolder()
        {
            Player.Reset();
            using var server = new BucketServer();
            server.Objects["/ml/pose.model"] = "weights";
            var service = new GameObject("Aws").AddComponent<StudioAwsService>();
            service.S3BucketName = "ml";
            service.S3ServiceURL = server.Url;
            var rowObject = new GameObject("row");
            rowObject.SetActive(false);
            var row = rowObject.AddComponent<StudioAwsFileRow>();
            row.pathTxt = rowObject.AddComponent<UnityEngine.UI.Text>();
            row.uploadButton = new GameObject("upload");
            row.deleteButton = new GameObject("delete");
            row.loader = new GameObject("loader");
            row.openButton = new GameObject("open");
            row.downloadButton = new GameObject("download");
            row.Init("", "pose.model", true, true, service, null);
            rowObject.SetActive(true);
            Player.Tick(0.02f);

            row.DownloadFile();
            for (int i = 0; i < 400 && row.uploading; i++)
            {
                Player.Tick(0.02f);
                Thread.Sleep(5);
            }
            var saved = Path.Combine(Application.streamingAssetsPath, "Studio", "Models", "pose.model");
            try
            {
                Assert.False(row.uploading);
                Assert.False(row.loader.activeSelf);
                Assert.Equal("weights", File.ReadAllText(saved));
            }
            finally
            {
                File.Delete(saved);
            }
        }
    }
}
