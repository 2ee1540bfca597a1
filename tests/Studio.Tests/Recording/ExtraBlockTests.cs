/*
 * Checks that a recorded take can carry extra blocks after its suit frames, and that they read
 * back intact. In the first test, BinRecorder hears the recorder's flush event through an event
 * listener and appends the non-empty bins with their body profiles. BinPlayback then loads them
 * from the take into a separate bin source. In the second test, a glove recording is written into
 * an existing take with SmartGlovesSerializer. It is read back through the glove pointer of the
 * reloaded take, and vectors, rotations, side and name must survive the round trip.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using NorreNix;
using Studio.Scripts.Gloves.Recorder;
using Studio.Scripts.Face.Recorder;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class ExtraBlockTests
    {
        // When a take is flushed, the bin recorder (listening to the recorder's flush event)
        // appends the bins that hold something, with their body profiles, to the take; loading
        // the take for playback brings those bins back.
        [Fact]
        public void BinsAreAppendedToTheTakeAndComeBackOnPlayback()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-bins-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            var live = RecordTakeTests.LiveScene(root);
            var model = BodyModel.Default();
            model.name = "anna";
            model.TotalHeight = 1.62f;
            model.ArmSpan = 1.58f;
            var anna = new Bin(model);
            anna.AddChild(new Studio.Scripts.Definitions.Face.Face());
            var liveBins = ScriptableObject.CreateInstance<DataSourceBin>();
            liveBins.Add(anna);
            // The second bin is empty, so only anna should be appended; Assert.Single on playback
            // confirms that.
            liveBins.Add(new Bin());

            var binsObject = new GameObject("Bins");
            // The object stays inactive until the recorder, listener and playback are all wired,
            // and becomes active only then.
            binsObject.SetActive(false);
            var recorder = binsObject.AddComponent<BinRecorder>();
            Scene.Wire(recorder, "_bins", liveBins);
            var listener = binsObject.AddComponent<StudioEventListenerRecording>();
            // The listener forwards the recorder's flush event to OnFlushRecording. Without it, no
            // bins would be written to the take.
            listener.Event = live.Recorder.OnFlush;
            listener.Response = new UnityEventRecording();
            listener.Response.AddListener(recorder.OnFlushRecording);
            var playback = binsObject.AddComponent<BinPlayback>();
            var playbackBins = ScriptableObject.CreateInstance<DataSourceBin>();
            Scene.Wire(playback, "_bins", playbackBins);
            binsObject.SetActive(true);
            Player.RunFrames(1);
            // Frames sent before StartCapture are not recorded; the take must hold exactly the 20
            // frames sent afterwards, as the check on rawData shows.
            live.Send(120);
            live.Recorder.StartCapture();
            var sent = live.Send(20);
            live.Recorder.StopCapture();

            var take = RecInfo.Load(Path.Combine(root, "take-1" + RecInfo.extension));
            Assert.Equal(sent, take.ssrInfo[0].rawData);
            playback.LoadBins(take);
            var bin = Assert.Single(playbackBins.Data);
            // The uid, name, height and arm span are compared as one tuple, so any mismatch shows
            // all four values.
            Assert.Equal((anna.ElementUid, "anna", 1.62f, 1.58f), (bin.ElementUid, bin.Model.name, bin.Model.TotalHeight, bin.Model.ArmSpan));
            Assert.Equal(anna.ElementColor, bin.ElementColor);
            Player.Quit();
        }

        // A glove recording appended to a take (as the gloves recorder does on flush) comes back
        // with its sensor vectors and rotations, which MessagePack writes with Unity's formatters.
        [Fact]
        public void GloveFramesAreAppendedToTheTakeAndReadBack()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-gloves-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            RecordTakeTests.RecordTake(root, 20);
            var path = Path.Combine(root, "take-1" + RecInfo.extension);

            var gloves = new SmartGlovesRecording { connectionId = "glove-7" };
            var sensor = new SmartGloveSensor { id = 3, position = new Vector3(1, 2, 3), rotation = new Quaternion(0, 0.6f, 0, 0.8f) };
            // The frame is written with timestamp 4, yet the check below expects 0 on reading. The
            // glove name is expected to come back from connectionId.
            gloves.AddRawData(new SmartGlovesRaw { gloveID = "glove-7", right = true, timestamp = 4f, Sensors = new[] { sensor }, offsets = new[] { Quaternion.identity } });
            SmartGlovesSerializer.WriteGlovesRecording(path, new List<SmartGlovesRecording> { gloves });

            var take = RecInfo.Load(path);
            // pointers.gloveData from the freshly loaded take is what locates the appended glove
            // block for the reader.
            var read = Assert.Single(SmartGlovesSerializer.ReadGlovesRecording(path, take.pointers.gloveData));
            var frame = Assert.Single(read.rawData);
            Assert.Equal(("glove-7", true, 0f), (read.gloveName, frame.right, frame.timestamp));
            Assert.Equal(sensor.position, frame.Sensors[0].position);
            Assert.Equal(sensor.rotation, frame.Sensors[0].rotation);
            Player.Quit();
        }
    }
}
