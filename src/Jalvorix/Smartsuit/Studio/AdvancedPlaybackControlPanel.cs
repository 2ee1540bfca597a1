using NorreNix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class AdvancedPlaybackControlPanel : StudioBehavior
    {
        [SerializeField] DataSourcePlaybackActors playbacks;

        public float minPlaybackSpeed = 0.01f;

        public float timeToContinuousPlay = 0.5f;
        /// <summary>
        /// Frame count for one arrow press: 10 while the "Shift" input button is held, otherwise 1;
        /// PreviousFrame negates it.
        /// </summary>
        private int Step => Input.GetButton("Shift") ? 10 : 1;
        public static AdvancedPlaybackControlPanel I;
        private void Awake()
        {
            I = this;
        }
        void Start()
        {
            base.Start();
            GetSetting<bool>(SolutionSettingsManager.Setting.studio_advanced_playback);

            // One coroutine per arrow key runs for the object's lifetime; the lambda reads
            // Time.deltaTime each time it fires, so each call asks for a seek of that frame's
            // duration in seconds.
            StartCoroutine(HandleContinuousInput(KeyCode.LeftArrow, () => GoToTime(-Time.deltaTime)));
            StartCoroutine(HandleContinuousInput(KeyCode.RightArrow, () => GoToTime(Time.deltaTime)));
        }

        void Update()
        {
            // Single presses are handled here and continuous scrubbing by the coroutines; while
            // KeyState.KeyEdit is set, both ignore the arrows.
            if (!KeyState.KeyEdit)
            {
                if (Input.GetKeyDown(KeyCode.LeftArrow)) PreviousFrame();
                if (Input.GetKeyDown(KeyCode.RightArrow)) NextFrame();
                if (Input.GetKeyDown(KeyCode.UpArrow)) GoToBegin();
                if (Input.GetKeyDown(KeyCode.DownArrow)) GoToEnd();
            }
        }

        /// <summary>
        /// Waits a frame at the top of each loop so Input state is fresh, and adds up how long the
        /// key has been held; past 0.5 s the action fires every frame until a key-up or
        /// KeyState.KeyEdit resets the count to zero.
        /// </summary>
        IEnumerator HandleContinuousInput(KeyCode key, Action action)
        {
            float time = 0f;
            while (true)
            {
                yield return null;
                if (KeyState.KeyEdit || Input.GetKeyUp(key))
                {
                    time = 0f;
                }
                else
                {
                    if (Input.GetKey(key))
                    {
                        time += Time.deltaTime;
                    }

                    if (time > 0.5f)
                    {
                        action();
                    }
                }
            }
        }

        /// <summary>
        /// Seeks by seconds: looks up the frame containing current time plus offset and jumps to
        /// that frame, so the result lands on a frame. An out-of-range frame logs an error in the
        /// suit branch but is skipped silently in the VR branch.
        /// </summary>
        void GoToTime(float offset)
        {
            if (RawPlayback.HasRecording)
            {
                if (playbacks.Count > 0)
                {
                    // The selected playback suit is read from memory settings, with the first
                    // playback actor as the default.
                    var suit = MemoryBehavior.GetMemorySetting<SmartsuitStudioActorValuable>(MemoryBehavior.StudioMemorySetting.SELECTED_PLAYBACK_SUIT, playbacks.Data[0]);
                    if (suit != null)
                    {
                        var info = RawPlayback.currentRecording.GetInfo(suit.hubID);
                        int frame = info.GetFrameByTime(RawPlayback.S_CurrentTime + offset);
                        if (info.sData.Count > frame && frame >= 0)
                        {
                            RawPlayback.PauseS();
                            RawPlayback.GoToS(info.sData[frame]);
                        }
                        else
                        {
                            Debug.LogError($"Frame is out of range: {frame} of {info.sData.Count}");
                        }
                    }
                    else
                    {
                        Debug.LogError("Suit wasn't found");
                    }
                }
                else
                {
                    int frame = RawPlayback.currentRecording.GetFrameByTime(RawPlayback.S_CurrentTime + offset);
                    if (RawPlayback.currentRecording.VrData.Count > frame && frame >= 0)
                    {
                        RawPlayback.PauseS();
                        RawPlayback.GoToS(RawPlayback.currentRecording.VrData[frame].timestamp);
                    }
                }
            }
        }

        /// <summary>
        /// Seeks by whole frames: the frame index for the current time is looked up, then the
        /// offset is added. Frame 42 with Shift held gives 52; if the stream has 50 frames this
        /// logs "Frame is out of range: 52 of 50" and the playhead stays.
        /// </summary>
        void GoToFrame(int offset)
        {
            if (RawPlayback.HasRecording)
            {
                if (playbacks.Count > 0)
                {
                    var suit = MemoryBehavior.GetMemorySetting<SmartsuitStudioActorValuable>(MemoryBehavior.StudioMemorySetting.SELECTED_PLAYBACK_SUIT, playbacks.Data[0]);
                    if (suit != null)
                    {
                        var info = RawPlayback.currentRecording.GetInfo(suit.hubID);
                        int frame = info.GetFrameByTime(RawPlayback.S_CurrentTime) + offset;
                        if (info.sData.Count > frame && frame >= 0)
                        {
                            RawPlayback.PauseS();
                            RawPlayback.GoToS(info.sData[frame]);
                        }
                        else
                        {
                            Debug.LogError($"Frame is out of range: {frame} of {info.sData.Count}");
                        }
                    }
                    else
                    {
                        Debug.LogError("Suit wasn't found");
                    }
                }
                else
                {
                    // With no actor playbacks, frames are counted in the recording's VR data and
                    // the seek uses that frame's timestamp.
                    int frame = RawPlayback.currentRecording.GetFrameByTime(RawPlayback.S_CurrentTime) + offset;
                    if (RawPlayback.currentRecording.VrData.Count > frame && frame >= 0)
                    {
                        RawPlayback.PauseS();
                        RawPlayback.GoToS(RawPlayback.currentRecording.VrData[frame].timestamp);
                    }
                }
            }
        }
    
        public void NextFrame()
        {
            GoToFrame(Step);
        }

        public void PreviousFrame()
        {
            GoToFrame(-Step);
        }

        protected override void OnMemorySettingChange(MemoryBehavior.StudioMemorySetting setting, object value)
        {
        
        }

        public void GoToBegin()
        {
            if (RawPlayback.HasRecording)
            {
                RawPlayback.PauseS();
                RawPlayback.GoToS(0);
            }
        }

        public void GoToEnd()
        {
            if (RawPlayback.HasRecording)
            {
                RawPlayback.PauseS();
                RawPlayback.GoToS(RawPlayback.currentRecording.Duration);
            }
        }

        public void SetPlaybackSnap(SliderSnapperWholeKeys.SnapValue snap)
        {
            SetPlaybackSpeed(snap.value);
        }

        public void SetPlaybackSpeed(float value)
        {
            // Values below minPlaybackSpeed are raised to it, so a snap of 0 plays at 0.01 with
            // the default rather than stopping.
            RawPlayback.PlaybackSpeedS = Mathf.Max(value, minPlaybackSpeed);
        }
    }
}
