using System.IO;
using NorreNix;
using Studio.Scripts.NorreNix.API;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class TakeVersionTests
    {
        // A recorded take written again in the older formats the code still writes (versions 17
        // to 19 by RecordingSerializer11 to 13, version 2 by StudioSerializer_v1_1) is read back
        // by StudioSerializer through the reader of that version, with the same suit frames.
        [Fact]
        public void TakesWrittenInOlderVersionsAreReadByTheirReaders()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-versions-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            var sent = RecordTakeTests.RecordTake(root, 20);
            var take = StudioSerializer.ReadRecording(Path.Combine(root, "take-1" + RecInfo.extension));

            var v19 = Path.Combine(root, "v19" + RecInfo.extension);
            RecordingSerializer13.WriteRecording(take, v19);
            var v18 = Path.Combine(root, "v18" + RecInfo.extension);
            new RecordingSerializer12().WriteRecording(take, v18);
            var v17 = Path.Combine(root, "v17" + RecInfo.extension);
            new RecordingSerializer11().WriteRecording(take, v17);
            var v2 = Path.Combine(root, "v2" + RecInfo.extension);
            StudioSerializer_v1_1.WriteRecording(take, v2);

            foreach (var (path, version) in new[]
            {
                (v19, RecordingSerializer13.file_version), (v18, RecordingSerializer12.file_version),
                (v17, RecordingSerializer11.file_version), (v2, (byte)StudioSerializer_v1_1.recordingVersion),
            })
            {
                Assert.Equal(version, HeaderSerializer.ReadRecordingFileVersion(path));
                var read = StudioSerializer.ReadRecording(path);
                Assert.NotNull(read);
                var suit = Assert.Single(read.ssrInfo);
                Assert.Equal("S01", suit.suitname);
                Assert.Equal(sent, suit.rawData);
                Assert.Equal(take.ssrInfo[0].sData, suit.sData);
            }
            // Only the version 2 take can be checked by the doctor.
            Assert.NotEqual(2, StudioSerializer.SanityCheck(v2).status);
            Assert.Equal(2, StudioSerializer.SanityCheck(v19).status);
            Player.Quit();
        }
    }
}
