/*
 * Takes QA snapshots of a two-sensor suit with QAS3, using a scripted IJudgeSensors, and uploads
 * them through StudioAwsService to a local bucket. The test checks that the snapshots are merged
 * into one CSV row per sensor and that the local CSV is deleted after a successful upload. A
 * second upload, refused by the bucket, must keep the CSV in the temp cache folder, while the
 * in-memory records are cleared either way. The data folder is set to a fresh temp directory
 * before Player.Reset, so the cache folder starts empty.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Extra;
using Studio.Scripts.ProductionQAManualTest;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Studio.Tests.Scene;

namespace Studio.Tests.Cloud
{
    [Collection("Player")]
    public class QaSnapshotTests
    {
        // A bucket on this machine that keeps what is put into it, or refuses while Refuse is set.
        sealed class Bucket : IDisposable
        {
            readonly LocalHttpServer server;
            public readonly ConcurrentDictionary<string, string> Objects = new ConcurrentDictionary<string, string>();
            public string Url => server.Url;
            public volatile bool Refuse;

            public Bucket()
            {
                // Every request body is stored under its URL path, unless Refuse is set, in which
                // case the reply is a 403 and nothing is stored. The response is closed in both
                // cases.
                server = new LocalHttpServer(ctx =>
                {
                    var body = LocalHttpServer.Body(ctx);
                    if (Refuse)
                        ctx.Response.StatusCode = 403;
                    else
                        Objects[ctx.Request.Url.AbsolutePath] = body;
                    ctx.Response.Close();
                });
            }

            public void Dispose() => server.Dispose();
        }

        // Sensor 1 overflows only on the first snapshot; its heading offset peaks at 2.5.
        sealed class Judge : IJudgeSensors
        {
            /// <summary>
            /// Snaps is read by the checks, so changing it between Snap calls changes what the
            /// judge reports.
            /// </summary>
            public int Snaps;
            public bool enabled { get; set; } = true;
            public bool IsAccelerationOverflow(byte a) => a == 1 && Snaps == 0;
            public float GetHeadingOffset(byte a) => Snaps == 0 ? 2.5f : 1f;
            public bool IsAccelerationFailing(byte a) => false;
            public bool IsAccelerationFailingNegative(byte a) => false;
            public bool IsGyroFailing(byte a) => false;
            /// <summary>
            /// Sensor 2 reports gyro overflow in every snapshot.
            /// </summary>
            public bool IsGyroOverflow(byte a) => a == 2;
            public bool IsMagneticInterference(byte a) => false;
            public bool IsMagnetometerFailing(byte a) => false;
            public bool IsHeadingFailingMin(byte a) => false;
            public bool IsHeadingFailingMax(byte a) => false;
        }

        [Fact]
        public async Task SnapshotsOfASuitAreUploadedAsOneCsvRowPerSensorAndTheLocalCopyRemoved()
        {
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "studio-qa-" + Path.GetRandomFileName());
            Player.Reset();
            using var bucket = new Bucket();
            var aws = new GameObject("Aws").AddComponent<StudioAwsService>();
            aws.S3BucketName = "qa";
            aws.S3ServiceURL = bucket.Url;
            var suitGo = new GameObject("Suit");
            suitGo.SetActive(false);
            var suit = suitGo.AddComponent<SmartsuitActor>();
            // The two sensors have addresses 1 and 2, which the judge methods receive as their
            // byte argument.
            suit.CurrentState = new Frame { sensors = new[] { new MCU { addr = 1 }, new MCU { addr = 2 } } };
            // The hub id {0xA, 1, 2, 3} appears as "A-1-2-3" in both the object key and the CSV
            // rows.
            Wire(suit, "<SuitIds>k__BackingField", new SmartsuitHubInfo { unique_id = new uint[] { 0xA, 1, 2, 3 } });
            // calibrationID 0x1F is written as "0000001f", and version 0x01020341 as "1.2.3-A":
            // the bytes 01, 02 and 03 give 1.2.3, and 0x41 gives 'A'.
            Wire(suit, "suitInfo", new SmartsuitSensorsInfo
            {
                details = new[]
                {
                    new SmartsuitSensorInfo { id_unique = new uint[] { 1, 1, 1, 1 }, calibrationID = 0x1F, version = 0x01020341 },
                    new SmartsuitSensorInfo { id_unique = new uint[] { 2, 2, 2, 2 }, calibrationID = 0x2F, version = 0x01020341 },
                },
            });

            var qa = new QAS3();
            var judge = new Judge();
            qa.Snap(suit, judge);
            // The second snapshot sees no acceleration overflow on sensor 1 and a heading offset
            // of 1.
            judge.Snaps++;
            qa.Snap(suit, judge);
            await qa.SendQA();

            var (key, csv) = Assert.Single(bucket.Objects);
            Assert.StartsWith("/qa/", key);
            Assert.Contains("_A-1-2-3_", key);
            // One row per sensor; flags seen in any snapshot stay set, the largest heading offset is kept.
            Assert.Contains("\nstudio_version,hub_serial_number,hub_firmware_version,", csv);
            // Sensor 1 keeps its acceleration overflow flag from the first snapshot, and the
            // larger offset, 2.5, wins over 1.
            Assert.Contains("\n" + SmartsuitStudioVersion.Version + ",A-1-2-3,error,error,1-1-1-1,1.2.3-A,error,0000001f,00000000,1,0,0,0,0,0,0,2.5,0,0\n", csv);
            // Sensor 2's gyro overflow shows up in a different flag column from sensor 1's
            // acceleration overflow.
            Assert.Contains("\n" + SmartsuitStudioVersion.Version + ",A-1-2-3,error,error,2-2-2-2,1.2.3-A,error,0000002f,00000000,0,0,0,1,0,0,0,2.5,0,0", csv);
            Assert.Empty(Directory.GetFiles(Application.temporaryCachePath));
            Assert.False(qa.HasRecords);

            // A refused upload keeps the file in the temp folder; the results are cleared either way.
            bucket.Refuse = true;
            qa.Snap(suit, judge);
            await qa.SendQA();
            Assert.False(qa.HasRecords);
            // The bucket still holds only the first upload.
            Assert.Single(bucket.Objects);
            Assert.EndsWith(".csv", Assert.Single(Directory.GetFiles(Application.temporaryCachePath)));
        }
    }
}
