/*
 * Serves an S3-style bucket from a local HTTP listener and drives StudioAwsService through a
 * single file row and through the full S3 panel. BucketServer keeps the objects in one dictionary
 * keyed by request path. The tests seed that dictionary before a download and assert on it after
 * an upload. Each test pumps frames with Player.Tick and short sleeps in a loop capped at 400
 * rounds, which lets the asynchronous transfer finish without hanging forever.
 */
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
using UnityEngine.UI;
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
            /// <summary>
            /// Keys are full URL paths that include the bucket segment, such as "/ml/pose.model".
            /// The request handler writes them and the test reads them, so the collection is
            /// concurrent.
            /// </summary>
            public readonly ConcurrentDictionary<string, string> Objects = new ConcurrentDictionary<string, string>();
            public string Url => server.Url;

            public BucketServer()
            {
                server = new LocalHttpServer(Serve);
            }

            /// <summary>
            /// A PUT stores the body under its path. A GET of a stored path returns that body, and
            /// any other GET is answered as a listing of every key. Other methods get an empty
            /// reply.
            /// </summary>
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
                    // AbsolutePath carries no query string, so a listing request with a prefix
                    // still lists all keys regardless of the folder asked for.
                    var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ListBucketResult xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Name>ml</Name><IsTruncated>false</IsTruncated>");
                    foreach (var key in Objects.Keys)
                    {
                        // Strips the four characters of "/ml/", so "/ml/skeletons/abc" is listed
                        // as "skeletons/abc"; every stored key is expected to start with that
                        // prefix.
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
            // The row stays inactive while its fields are wired, so its lifecycle callbacks only
            // run once everything is assigned when it is activated below.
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
            // One frame lets the freshly enabled components run their first update before the
            // download starts.
            Player.Tick(0.02f);

            row.DownloadFile();
            // The download reports progress through the same uploading flag, so the loop waits for
            // it to clear, giving up after 400 rounds.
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
                // The model is written into the shared StreamingAssets folder, so it is removed
                // even when an assertion fails.
                File.Delete(saved);
            }
        }

        // The S3 panel browsing a folder of the bucket, with a local export row: its upload button
        // puts the file into that folder under its hash name, and the refresh that follows lists it.
        [Fact]
        public void TheUploadButtonPutsTheExportInTheBucketAndTheRowEndsListed()
        {
            Player.Reset();
            using var server = new BucketServer();
            var service = new GameObject("Aws").AddComponent<StudioAwsService>();
            service.S3BucketName = "ml";
            service.S3ServiceURL = server.Url;
            // A random temp folder becomes the export location, so the single .mlcsv file written
            // into it yields exactly one local row.
            var exports = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(exports);
            File.WriteAllText(Path.Combine(exports, "Take_001.mlcsv"), "t,x\n0,1\n");
            CloneExportOptions.filename = exports;

            var prefab = new GameObject("Row");
            prefab.SetActive(false);
            var rowPrefab = prefab.AddComponent<StudioAwsFileRow>();
            rowPrefab.pathTxt = prefab.AddComponent<Text>();
            rowPrefab.uploadButton = new GameObject("Upload");
            rowPrefab.deleteButton = new GameObject("Delete");
            rowPrefab.loader = new GameObject("Loader");
            rowPrefab.openButton = new GameObject("Open");
            rowPrefab.downloadButton = new GameObject("Download");
            var panelObject = new GameObject("AwsPanel");
            panelObject.SetActive(false);
            panelObject.transform.SetParent(new GameObject("Canvas").AddComponent<Canvas>().transform);
            var panel = panelObject.AddComponent<StudioAwsPanel>();
            panel.rowPrefab = rowPrefab;
            panel.localContainer = new GameObject("Local").AddComponent<RectTransform>();
            panel.cloudContainer = new GameObject("Cloud").AddComponent<RectTransform>();
            panel.pathField = new GameObject("Path").AddComponent<InputField>();
            panelObject.SetActive(true);
            Player.Tick(0.02f);
            // The cloud folder is set before the refresh, and the uploaded key is "skeletons/"
            // followed by the hash of the row's local path.
            panel.SetPath("skeletons");
            panel.RefreshLocal();
            var row = panel.localContainer.GetComponentsInChildren<StudioAwsFileRow>().Single();
            var key = "skeletons/" + service.GetFileHash(row.path);

            // Await continuations come back to the frame loop, as in the player.
            var runnerContext = SynchronizationContext.Current;
            // Await continuations of the upload are posted to Player.Context and run during
            // Player.Tick; the runner's own context is restored in finally.
            SynchronizationContext.SetSynchronizationContext(Player.Context);
            try
            {
                row.UploadFile();
                // Stops as soon as the refreshed cloud list holds a row with the uploaded key, or
                // after 400 rounds.
                for (int i = 0; i < 400 && !panel.cloudContainer.GetComponentsInChildren<StudioAwsFileRow>().Any(r => r.path == key); i++)
                {
                    Player.Tick(0.02f);
                    Thread.Sleep(5);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(runnerContext);
            }

            // The server keeps the object under "/ml/" plus the key, and its body must contain the
            // exported CSV row.
            Assert.Contains("0,1", server.Objects["/ml/" + key]);
            Assert.False(row.uploading);
            Assert.True(row.LivesInCloud);
            Assert.Contains(panel.cloudContainer.GetComponentsInChildren<StudioAwsFileRow>(), r => r.path == key);
        }
    }
}
