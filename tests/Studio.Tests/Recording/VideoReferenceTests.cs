using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.Video;
using Xunit;

namespace Studio.Tests.Recording
{
    [Collection("Player")]
    public class VideoReferenceTests
    {
        // The video reference as the studio scene wires it, beside a live suit and its recorder.
        // The test is the webcam: a live camera joins the camera list, and the user picks it with
        // no audio channel.
        static (RecordTakeTests.Live, VideoReferenceManager) VideoScene(string root)
        {
            Application.DataFolder = Path.Combine(root, "data");
            Player.Reset();
            new GameObject("Engine").AddComponent<StudioEngine>();
            var go = new GameObject("VideoReference");
            go.SetActive(false);
            var manager = go.AddComponent<VideoReferenceManager>();
            Scene.FillAssets(manager);
            manager.FPS.Value = 30;
            Scene.Wire(manager._store, "VideoData", manager._video);
            Scene.Wire(manager._store, "AudioData", manager._audio);
            Scene.Wire(manager._store, "FPS", manager.FPS);
            Scene.FillAssets(manager._store);
            manager.audioSourcePlayback = go.AddComponent<AudioSource>();
            manager.audioSourceRecording = go.AddComponent<AudioSource>();
            manager.videoPlayer = go.AddComponent<VideoPlayer>();
            go.SetActive(true);
            var live = RecordTakeTests.LiveScene(root);
            Player.RunFrames(1);

            var camera = new LiveCamera { name = "Webcam", isLive = true };
            manager._cameras.Add(camera);
            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_AUDIO_CHANNEL, manager._audioChannels.Data.First(c => c.isDummy));
            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_VIDEO_CAMERA, camera);
            live.Send(120);
            return (live, manager);
        }

        // While a take records, each webcam frame is written to the cache as a JPEG that ffmpeg
        // and LoadImage read, at the camera's size.
        [Fact]
        public void TakeWritesWebcamFramesAsJpegs()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-video-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            var (live, _) = VideoScene(root);

            live.Recorder.StartCapture();
            live.Send(20);
            var frame = File.ReadAllBytes(Directory.GetFiles(Path.Combine(Application.temporaryCachePath, "RecordingCash"), "*_Frame.jpg").First());
            live.Recorder.StopCapture();

            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF }, frame.Take(3));
            var read = new Texture2D(1, 1);
            Assert.True(read.LoadImage(frame));
            Assert.Equal((16, 16), (read.width, read.height));
            Player.Quit();
        }

        // A take stopped before the suit sent more than two frames is not kept: the webcam stops
        // with it, and no video is stored for it.
        [Fact]
        public void TakeTooShortToKeepStopsTheWebcamAndStoresNoVideo()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-video-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            var (live, manager) = VideoScene(root);

            live.Recorder.StartCapture();
            for (int i = 0; i < 20; i++)
                Player.Tick(0.01f);
            live.Recorder.StopCapture();

            Assert.False(manager.IsVideoRecording.Value);
            Assert.False(((BoolReference)Scene.Get(manager._store, "storingVideo")).Value);
            Player.Quit();
        }

        // A take too short to keep leaves its webcam frames in the cache; with the playback camera
        // chosen, the cached frame at the play time is shown.
        [Fact]
        public void PlaybackCameraShowsTheCachedWebcamFrame()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-video-" + Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            var (live, manager) = VideoScene(root);

            live.Recorder.StartCapture();
            for (int i = 0; i < 20; i++)
                Player.Tick(0.01f);
            live.Recorder.StopCapture();
            manager.UpdateListWithPlayback(true);
            manager.PlayTime = 1f;
            Player.Tick(0.01f);

            Assert.Equal(new Vector2(16, 16), manager._video.Size);
            Player.Quit();
        }

        // When ffmpeg fails to encode the take's video, its failure reaches the video reference
        // store, which logs it, before the store finishes.
        [Fact]
        public void FailedVideoEncodingReachesTheStore()
        {
            var root = Path.Combine(Path.GetTempPath(), "studio-video-" + Path.GetRandomFileName());
            // An ffmpeg on this machine that refuses every input.
            var ffmpeg = Path.Combine(root, "bin", "ffmpeg");
            Directory.CreateDirectory(Path.GetDirectoryName(ffmpeg));
            File.WriteAllText(ffmpeg, "#!/bin/sh\necho 'No JPEG data found' >&2\nexit 1\n");
            File.SetUnixFileMode(ffmpeg, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(ffmpeg) + Path.PathSeparator + path);
            var failures = new List<string>();
            Application.LogCallback log = (text, stack, type) =>
            {
                if (text.StartsWith("FFmpegHandler.Failure"))
                    failures.Add(text);
            };
            Application.logMessageReceived += log;
            try
            {
                var (live, manager) = VideoScene(root);
                live.Recorder.StartCapture();
                live.Send(20);
                live.Recorder.StopCapture();
                var storing = (BoolReference)Scene.Get(manager._store, "storingVideo");
                for (int i = 0; i < 500 && storing.Value; i++)
                {
                    Thread.Sleep(10);
                    Player.Tick(0.01f);
                }
                Assert.False(storing.Value);
            }
            finally
            {
                Application.logMessageReceived -= log;
                Environment.SetEnvironmentVariable("PATH", path);
            }
            Assert.StartsWith("FFmpegHandler.Failure: ffmpeg exited with code 1\nNo JPEG data found", Assert.Single(failures));
            Player.Quit();
        }
    }
}
