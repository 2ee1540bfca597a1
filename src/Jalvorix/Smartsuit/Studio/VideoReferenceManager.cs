using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.Video;

namespace Jalvorix.Smartsuit.Studio
{
    public class VideoReferenceManager : StudioBehavior
    {
        /// <summary>
        /// Assigned in Awake; with several instances, the last one awakened wins.
        /// </summary>
        public static VideoReferenceManager I;

        public StoreVideoReference _store;
        public DataSourceVideo _video;
        public DataSourceAudio _audio;
        public DataSourceAudioChannels _audioChannels;
        public DataSourceLiveCameras _cameras;

        public IntVariable FPS;
        public IntVariable FREQUENCY;

        public UIntVariable FrameNumber;
        
        public AudioSource audioSourcePlayback;
        public AudioSource audioSourceRecording;
        public VideoPlayer videoPlayer;

        public BoolReference IsVideoRecording;
        public BoolReference IsAudioRecording;

        public BoolReference IsVideoPlayback;
        public BoolReference IsAudioPlayback;

        /// <summary>
        /// Time.unscaledTime at the start of recording; frame numbers come from the time elapsed
        /// since then.
        /// </summary>
        private float videoStartTime = 0f;
        /// <summary>
        /// Highest frame index written to the temp image store; StartRecording resets it to 1.
        /// </summary>
        private uint lastFrame = 0;
        /// <summary>
        /// Image bytes of the previously stored frame, reused to fill skipped frame indices.
        /// </summary>
        private byte[] lastData = null;
        public float PlayTime;
        
        [Tooltip("On: Use audio play time to drive image.\nOff:Using video time to sync audio, potential sound cracking.")]
        public bool VideoSyncToAudio = false;

        [Tooltip("Use for testing outside of studio gui")]
        public bool StandaloneManager = false;

        //We need the frame rate for when the cache is played back.
        private float fps;
        private int videoFrameIndex;
        /// <summary>
        /// Index of the cached frame on screen; PlayBackFrame reads an image only when the
        /// looked-up index differs from this.
        /// </summary>
        private int videoFrameSet;

        // audio
        private int audioLastPosition;
        private int audioNewIndex;
        public int frequency;
        private float audioStartTime;

        private RenderTexture videoTexture; 
        /// <summary>
        /// Counts how many times the microphone position wrapped to the start of its clip during
        /// the current recording.
        /// </summary>
        private int loops;

        private void Awake()
        {
            I = this;

            _store.MakeAwake();

            // Replacing the thread culture with a modified clone makes every number formatted or
            // parsed on this thread use "." as its decimal separator, whatever the system locale.
            CultureInfo customCulture = (CultureInfo) Thread.CurrentThread.CurrentCulture.Clone();
            customCulture.NumberFormat.NumberDecimalSeparator = ".";

            Thread.CurrentThread.CurrentCulture = customCulture;

            _audio.setPlayer(audioSourceRecording);

            UpdateListWithPlayback(false);

            // All four flags start false, and SelectOff then selects the dummy entries on both
            // lists.
            this.IsVideoPlayback.Value = false;
            this.IsVideoRecording.Value = false;
            this.IsAudioPlayback.Value = false;
            this.IsAudioRecording.Value = false;

            UpdateListWithPlayback(false);
            SelectOff();
        }

        public static void UpdateAllLists()
        {
            if (I)
            {
                I.UpdateLists();
            }
        }

        public void UpdateLists()
        {
            Debug.Log("Updateing video/audio source lists");
            // Refreshing a list can change its selection; with pairing off, such changes do not
            // cascade into the other list. A list whose source is recording is left alone, so its
            // selection stays fixed.
            this.syncVideoAudioPlayback = false;
            if (!IsVideoRecording)
            {
                this._cameras.UpdateList(false);
            }

            if (!IsAudioRecording)
            {
                this._audioChannels.UpdateList(false);
            }
            this.syncVideoAudioPlayback = true;
        }

        private void StopVideoPlayer()
        {
            videoPlayer.Stop();
            audioSourcePlayback.clip = null;
            audioSourcePlayback.Stop();
        }

        protected override void OnPlaybackFileLoaded()
        {
            base.OnPlaybackFileLoaded();
            StopVideoPlayer();
            
            bool usedvideo = false;

            // The reference video is expected next to the loaded recording, at the same path plus
            // ".mp4".
            string path = RawPlayback.currentRecording?.fullpath + ".mp4";
            if (System.IO.File.Exists(path))
            {
                videoPlayer.source = VideoSource.Url;
                videoPlayer.url = path;
                // Track 0 plays through audioSourcePlayback, so the video's sound can be muted
                // when another audio channel is chosen.
                videoPlayer.SetTargetAudioSource(0,audioSourcePlayback);
                // skipOnDrop lets the player drop frames to stay on time, and APIOnly leaves
                // frames in videoPlayer.texture for PlayBackFrame to hand on.
                videoPlayer.skipOnDrop = true;
                videoPlayer.Prepare();
                videoPlayer.renderMode = VideoRenderMode.APIOnly;
                videoPlayer.Play();
                usedvideo = true;
                
                Debug.Log("<color=blue>VideoReference Loaded. " + path + "</color>");
            }

            // Playback entries are added and selected only when a video file was found.
            UpdateListWithPlayback(usedvideo);
        }
        
        protected override void OnPlaybackFileUnloaded()
        {
            base.OnPlaybackFileUnloaded();
            UpdateListWithPlayback(false);
            SelectOff();
            StopVideoPlayer();
        }

        public void UpdateListWithPlayback(bool playback)
        {
            FrameNumber.Value = 0;
            if (!playback)
            {
                // Without playback, the playback entries are removed before the lists refresh.
                this._cameras.RemovePlayBack();
                this._audioChannels.RemovePlayBack();
            }

            this._cameras.UpdateList(playback);
            this._audioChannels.UpdateList(playback);

            if (playback)
            {
                // Pairing is off while both playback entries are chosen here, so neither choice
                // reselects the other. If several entries are marked as playback, the last one
                // stays selected.
                this.syncVideoAudioPlayback = false;
                foreach (LiveCamera cam in _cameras.Data)
                {
                    if (cam.isPlayback)
                    {
                        MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_VIDEO_CAMERA, cam);
                    }
                }

                foreach (SelectableAudioChannel channel in _audioChannels.Data)
                {
                    if (channel.isPlayback)
                    {
                        MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_AUDIO_CHANNEL, channel);
                    }
                }
                this.syncVideoAudioPlayback = true;

            }
        }

        private void SelectOff()
        {
            // Selects the isDummy entries on both lists, with pairing off for the same reason as
            // in UpdateListWithPlayback.
            this.syncVideoAudioPlayback = false;
            foreach (LiveCamera cam in _cameras.Data)
            {
                if (cam.isDummy)
                {
                    MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_VIDEO_CAMERA, cam);
                }
            }

            foreach (SelectableAudioChannel channel in _audioChannels.Data)
            {
                if (channel.isDummy)
                {
                    MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_AUDIO_CHANNEL, channel);
                }
            }
            this.syncVideoAudioPlayback = true;

        }

        [ContextMenu("Start Recording")]
        public void StartRecording(bool StartVideo = true, bool StartAudio = true)
        {
            // Both flags are cleared first, so a start that finds no live source leaves nothing
            // recording.
            IsVideoRecording.Value = false;
            IsAudioRecording.Value = false;
            
            foreach (LiveCamera cam in this._cameras)
            {
                Debug.LogError(cam.name);
            }

            // Starting at index 1 with no previous image means the first captured frame also fills
            // every index from 1 up to its own number.
            this.lastFrame = 1;
            this.lastData = null;

            if (_video && StartVideo && this._cameras.GetLiveCount() > 0)
            {
                // In standalone testing, a camera that is not live is replaced by the first
                // webcam.
                if (!this._video.CurrentCamera.isLive && this.StandaloneManager)
                {
                    TestVideo();
                }

                if (_video.CurrentCamera.isLive)
                {
                    Vector2 videoSize = _video.Size;
                    // Uses 30 when no FPS variable is set and keeps the rate within 1..100, so 120
                    // becomes 100.
                    fps = Mathf.Clamp(FPS?.Value ?? 30,1,100);

                    _video.cache = new VideoCache(fps, Mathf.RoundToInt(videoSize.x), Mathf.RoundToInt(videoSize.y));

                    this.FrameNumber.Value = 0;
                    videoStartTime = Time.unscaledTime;

                    IsVideoRecording.Value = true;
                    IsVideoPlayback.Value = false;

                    Debug.Log("Starting Video Recording.");
                }
            }


            // Audio starts only when a live channel exists and the current channel is live.
            if (_audio && StartAudio && this._audioChannels.GetLiveCount() > 0 && _audio.CurrentAudio.isLive)
            {
                frequency = _audio.audio.frequency;

                _audio.cache = new AudioCache(frequency);

                // Samples already in the clip before this position are left out of the recording.
                this.audioLastPosition = _audio.Position;
                audioStartTime = Time.unscaledTime;

                Debug.Log("Starting Audio Recording.");

                IsAudioRecording.Value = true;
                IsAudioPlayback.Value = false;

                loops = 0;
            }
        }

        private bool syncVideoAudioPlayback = true;

        /// <summary>
        /// Capture happens before playback; playback reads the cached frame's image back from the
        /// store.
        /// </summary>
        void Update()
        {
            if (this.StandaloneManager)
            {
                TestFunctions();
            }

            // Flags are refreshed first so that capture and playback in this frame see the current
            // selection.
            setStatus();

            byte[] data = StoreVideoFrame();
            StoreAudioFrame();

            AdvancePlayBack();
            PlayBackFrame(data);
        }

        private void setStatus()
        {
            // A missing selection counts as not playing back.
            this.IsVideoPlayback.Value = _video.CurrentCamera?.isPlayback ?? false;
            this.IsAudioPlayback.Value = _audio.CurrentAudio?.isPlayback ?? false;
        }

        public void TestFunctions()
        {
            // R starts recording only when video is not already recording. C starts the first
            // webcam and then runs TestAudio.
            if (!IsVideoRecording && Input.GetKeyDown(KeyCode.R))
            {
                StartRecording(true, true);
            }

            if (_video && Input.GetKeyDown(KeyCode.C))
            {
                TestVideo();
                TestAudio();
            }

            //stop on spacebar or after ten seconds of recording
            if (Input.GetKeyDown(KeyCode.Space) || (IsVideoRecording && _video.cache.Duration > 10f))
            {
                StopRecording();
            }
        }

        private void AdvancePlayBack()
        {
            // handle the unity video player
            if (videoPlayer && videoPlayer.isPrepared && IsVideoPlayback)
            {
                // The player is driven only once prepared and while a playback camera is selected.
                // An external time reference makes it follow RawPlayback's clock and speed instead
                // of its own.
                if (!videoPlayer.isPlaying && RawPlayback.PlayingS && IsVideoPlayback)
                {
                    videoPlayer.Play();
                }

                videoPlayer.timeReference = VideoTimeReference.ExternalTime;
                
                videoPlayer.externalReferenceTime = RawPlayback.S_CurrentTime;
                videoPlayer.playbackSpeed = RawPlayback.PlaybackSpeedS;

                // Pauses along with RawPlayback. While paused, time is set directly so that
                // scrubbing the recording shows the matching video frame.
                if (!RawPlayback.PlayingS && videoPlayer.isPlaying)
                {
                    videoPlayer.Pause();
                }

                if (!videoPlayer.isPlaying && IsVideoPlayback)
                {
                    videoPlayer.time = RawPlayback.S_CurrentTime;
                }

            }

        }

        private void PlayBackFrame(byte[] data)
        {
            //force the video player to only render a frame when it has to. 
            if (IsVideoPlayback && !IsVideoRecording)
            {
                // A prepared video player takes precedence: its frame number and texture are
                // shown, and the cache is not read.
                if ((videoPlayer?.isPrepared)?? false)
                {
                    this.FrameNumber.Value = (uint) videoPlayer.frame;
                    _video.SetRecordedFrame(videoPlayer.texture);

                    return;
                }

                if (_video.cache.Frames?.Count > 0)
                {
                    // Without a video file, the cached frame nearest PlayTime is found and clamped
                    // to a valid index. Its image is read back from the store only when the index
                    // changed.
                    videoFrameIndex = _video.cache.Frames.FindIndexApproximateBinarySearch(PlayTime);
                    
                    videoFrameIndex = Mathf.Clamp(videoFrameIndex, 0, _video.cache.frames-1);

                    if (videoFrameSet != videoFrameIndex)
                    {
                        _video.SetRecordedFrame(_store.ReadTempImage(_video.cache.Frames[videoFrameIndex].frame),_video.cache.Width,_video.cache.Height);
                        videoFrameSet = videoFrameIndex;
                    }
                }
            }
        }

        [ContextMenu("Play")]
        public void P()
        {
            videoPlayer.Play();
        }
        
        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
            if (setting == MemoryBehavior.StudioMemorySetting.SELECTED_AUDIO_CHANNEL)
            {
                // While audio is recording, the new selection is not applied; it is only logged.
                if (!IsAudioRecording)
                {
                    SelectableAudioChannel audioChannel =
                        MemoryBehavior.GetMemorySetting<SelectableAudioChannel>(
                            MemoryBehavior.StudioMemorySetting.SELECTED_AUDIO_CHANNEL);

                    _audio.StartRecording(audioChannel);
                    
                    if (audioSourceRecording)
                    {
                        // The selected channel's clip is also played on the recording source.
                        this.audioSourceRecording.clip = _audio.audio;
                        this.audioSourceRecording.Play();
                    }
                    
                    //lets sync the video with this audio change
                    if (syncVideoAudioPlayback)
                    {
                        // Choosing the playback channel while a camera other than playback is
                        // shown also selects the playback camera.
                        if (audioChannel.isPlayback && !_video.CurrentCamera.isPlayback)
                        {
                            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_VIDEO_CAMERA,this._cameras.GetPlayback());
                        }
                    }
                    
                    // The video file's sound is heard only while the playback channel is selected.
                    audioSourcePlayback.mute = !audioChannel.isPlayback;
                }
                else
                {
                    Debug.LogWarning("Trying to change audio source while recording not allowed.");
                }
            }


            if (setting == MemoryBehavior.StudioMemorySetting.SELECTED_VIDEO_CAMERA)
            {
                if (!IsVideoRecording)
                {
                    LiveCamera newCamera =
                        MemoryBehavior.GetMemorySetting<LiveCamera>(
                            MemoryBehavior.StudioMemorySetting.SELECTED_VIDEO_CAMERA);

                    // Cameras are always started here at 640x480 and 30 fps.
                    _video.StartVideo(newCamera, 640, 480, 30);

                    //lets sync the audio with this video change
                    if (syncVideoAudioPlayback)
                    {
                        if (newCamera.isPlayback && !_audio.CurrentAudio.isPlayback)
                        {
                            MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_AUDIO_CHANNEL,
                                this._audioChannels.GetPlayback());
                        }

                        // Moving off the playback video also moves audio off the playback channel:
                        // to the first live channel when the new camera is live, otherwise to the
                        // off entry.
                        if (!newCamera.isPlayback && _audio != null && _audio.CurrentAudio.isPlayback)
                        {
                            if (newCamera.isLive)
                            {
                                MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_AUDIO_CHANNEL,
                                    this._audioChannels.GetFirstLive());
                            }
                            else
                            {
                                MemoryBehavior.SetMemorySetting(MemoryBehavior.StudioMemorySetting.SELECTED_AUDIO_CHANNEL,
                                    this._audioChannels.GetOff());
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("Trying to change video source while recording not allowed.");
                }

                // Reset whether or not the change was allowed.
                FrameNumber.Value = 0;
            }
        }
        
        private void StoreAudioFrame()
        {
            if (IsAudioRecording && _audio)
            {
                int newPosition = _audio.Position;
                int audioSamples =  _audio.audio.samples;
                // A multiplier of 1 keeps each buffer as long as the number of sample positions
                // copied. This local hides the frequency field inside this method.
                int frequency = 1;
                
                // The microphone clip is read as a ring: a position behind the last one means it
                // wrapped, so the tail from the last position to the clip end is stored first and
                // reading resumes from 0. With 44100 samples, last 44000 and new 500, this stores
                // 100 samples, and the next block stores 500.
                if (newPosition < audioLastPosition)
                {
                    float[] data = new float[Mathf.Max((audioSamples - audioLastPosition) * frequency, 0)];

                    _audio.audio.GetData(data, audioLastPosition);
                    
                    audioLastPosition = 0;
                    _audio.cache.Frames.Add(new AudioFrame(data));
                    
                    loops++;
                }

                // Equal positions store nothing.
                if (newPosition > audioLastPosition)
                {
                    float[] data = new float[Mathf.Max((newPosition - audioLastPosition) * frequency, 0)];

                    _audio.audio.GetData(data, audioLastPosition);
                    
                    audioLastPosition = newPosition;
                    _audio.cache.Frames.Add(new AudioFrame(data));
                }
            }
        }

        public void StoreVideoFile(string path)
        {
            // Writing needs a store, content in the video source and at least one frame index
            // beyond 1. Flags and caches are cleared either way, so an unsaved capture is
            // discarded.
            if (_store && this._video.HasContentToSave && lastFrame > 1)
            {
                Debug.Log("<color=red>Store recording " + path + "</color>");
                this._store.CreateVideo(path);
            }

            this.IsAudioPlayback.Value = false;
            this.IsVideoPlayback.Value = false;
            this.IsAudioRecording.Value = false;
            this.IsVideoRecording.Value = false;
            
            _video.cache.Frames?.Clear();
            _audio.cache.Frames?.Clear();
        }

        private byte[] StoreVideoFrame()
        {
            if (IsVideoRecording && _video && _video.CurrentCamera.isLive)
            {
                float newVideoStamp = Time.unscaledTime - this.videoStartTime;

                // The frame number comes from elapsed time: at 30 fps, 0.52 s gives round(15.6) =
                // 16.
                uint frameNumber = (uint) Mathf.RoundToInt(newVideoStamp * fps);

                // The unsigned difference cast to int comes out negative when the new number is
                // not ahead of the cache's last frame, so only advancing frames are stored.
                int dif = (int) (frameNumber - this._video.cache.LastFrame());

                if (dif > 0)
                {
                    var data = _video.LiveImageData;

                    _video.cache.Duration = newVideoStamp;

                    _video.cache.Frames.Add(new VideoFrame(newVideoStamp, frameNumber));

                    if (frameNumber > this.lastFrame)
                    {
                        // Skipped indices get the previous image, or this one when there is none,
                        // so every frame number has an image. With last 10 and new 13, indices 10,
                        // 11 and 12 get the old image and 13 gets the new one.
                        for (uint i = this.lastFrame; i < frameNumber; i++)
                        {
                            _store.CreateTempImage((lastData ?? data), i);
                        }

                        _store.CreateTempImage(data, frameNumber);
                    }

                    this.lastData = data;
                    this.lastFrame = frameNumber;
                    this.FrameNumber.Value = frameNumber;

                    return data;
                }
            }

            // An empty array means no frame was captured in this call.
            return new byte[0];
        }

        public void StopRecording(string path)
        {
            StopRecording();
            // Recording stops before the path check, so an empty path still ends capture but saves
            // nothing and leaves the caches in place.
            if (String.IsNullOrEmpty(path))
            {
                Debug.LogError("No path given for videoReference.");
                return;
            }
            StoreVideoFile(path);
        }

        [ContextMenu("Stop Recording")]
        public void StopRecording()
        {
            if (IsVideoRecording)
            {
                IsVideoRecording.Value = false;

                float streamFrames = _video.cache.frames;
                // Expected frame count from duration and rate: 10 s at 30 fps expects 300, and 285
                // stored frames give 100 × (1 − 285/300) = 5% loss.
                float calcFrames = Mathf.Round(_video.cache.Duration * _video.cache.FPS);

                float lossPercentage = 100 * ( 1 - (1 / calcFrames * streamFrames) );

                float MB = (_video.cache.bytesSize / 1024 / 1024);

                Debug.Log("Recording End. Frames: " + streamFrames + " of " + calcFrames + " Loss: " +lossPercentage.ToString("0.0") + "% " + MB+"MB");
            }

            if (IsAudioRecording)
            {
                IsAudioRecording.Value = false;

                if (_audio)
                {
                    // The cached samples become a clip, which the audio source keeps as its
                    // recorded clip.
                    AudioClip clip = _audio.cache.audioClip(true);

                    if (clip)
                    {
                        _audio.recorded = clip;
                        Debug.Log("Audio Recording End. " + clip.length.ToString("0.00") + " seconds");
                    }
                    else
                    {
                        Debug.Log("Audio Recording End. No Clip");
                    }
                }
            }
            
        }

        
        [ContextMenu("Start Mic")]
        public bool TestAudio()
        {
            // Starts the MicrophoneOne channel, then ends whatever recording flags are set.
            _audio.StartRecording(SelectableAudioChannel.MicrophoneOne);
            
            StopRecording();

            return true;
        }

        [ContextMenu("Start Webcam")]
        public bool TestVideo()
        {
            // Returns false when no webcam exists; otherwise starts the first device as a live
            // camera at 640x480 and 30 fps.
            if (WebCamTexture.devices.Length == 0)
            {
                return false;
            }

            LiveCamera camera = new LiveCamera()
            {
                name = WebCamTexture.devices[0].name,
                isLive = true
            };

            return _video.StartVideo(camera, 640, 480, 30);
        }
        
        [ContextMenu("Start Playback")]
        public bool TestPlayVideo()
        {
            if (WebCamTexture.devices.Length == 0)
            {
                return false;
            }

            LiveCamera camera = new LiveCamera()
            {
                name = "Playback",
                isLive = false,
                isPlayback = true
            };
            
            this.IsVideoPlayback.Value = true;
            this.IsAudioPlayback.Value = true;
            
            // -1 matches no frame index, so the next PlayBackFrame loads a cached image even for
            // index 0.
            videoFrameSet = -1;

            return _video.StartVideo(camera, 640, 480, 30);
        }
    }
}
