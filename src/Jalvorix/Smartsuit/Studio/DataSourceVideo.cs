/*
 * Drives the video picture for the chosen camera: a live webcam texture, a recorded frame, or a
 * placeholder. StartVideo swaps the webcam and records CurrentCamera, which Size, Ratio and
 * texture then read to pick the source. Recorded frames come in as a texture or as encoded image
 * bytes, and a non-serialized VideoCache holds frames to be saved. Call StartVideo or StopVideo
 * before reading Size, Ratio or texture, since they read CurrentCamera.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Video.Asset", menuName = "Studio/Sources/Video data", order = 11)]
    public class DataSourceVideo : ScriptableObject
    {
        /// <summary>
        /// True only when the cache list exists and holds at least one frame.
        /// </summary>
        public bool HasContentToSave {
            get
            {
                if (cache.Frames == null)
                    return false;
                else if (cache.Frames.Count > 0)
                    return true;
                return false;
            }

        }
        public float Duration;

        public Texture2D NothingtoShow;
        protected WebCamTexture livecamera;


        public void SetDuration(float duration)
        {
            Duration = duration;
        }

        
        public LiveCamera CurrentCamera;
        public void StopVideo()
        {
            // Stopping is done by starting a camera that is neither live nor playback, which stops
            // the webcam and leaves CurrentCamera as that Off entry.
            StartVideo(new LiveCamera {name = "Off", isLive = false, isPlayback= false, isFrontFacing=false });
        }
        
        public bool StartVideo(LiveCamera camera, int width = 640, int height = 480, int fps = 30)
        {
            if (camera == null)
            {
                Debug.LogWarning("Video source is null.");
                return false;
            }
            // The previous webcam is stopped before anything else, so only one capture runs at a
            // time.
            if (livecamera != null)
            {
                livecamera.Stop();
                livecamera = null;
            }
            
            if (camera.isLive)
            {
                livecamera = new WebCamTexture(camera.name, width, height, fps);
                livecamera.Play();
                CurrentCamera = camera;
                return true;
            }
            
            // Non-live cameras are still made current but return false, since no capture was
            // started.
            if (camera.isPlayback)
            {
                CurrentCamera = camera;
            }
            CurrentCamera = camera;
            return false;
        }

        public float Ratio
        {
            get
            {
                return Size.x / Size.y;
            }
        }

        /// <summary>
        /// Falls back to 320 by 240 when no source is ready, which gives Ratio about 1.333.
        /// </summary>
        public Vector2 Size
        {
            get
            {                
                if (CurrentCamera.isLive && livecamera) {
                    return new Vector2(livecamera.width, livecamera.height);
                }
                else if (CurrentCamera.isPlayback && recordedframe)
                {
                    return new Vector2(recordedframe.width, recordedframe.height);
                }
                return new Vector2(320, 240);
            }
        }
        /// <summary>
        /// Copies the current webcam pixels into a temporary RGBA32 texture, encodes it as JPEG and
        /// destroys the texture so none is left behind per call; null without a webcam.
        /// </summary>
        public byte[] LiveImageData
        {
            get
            {
                if (livecamera)
                {
                    Texture2D frame = new Texture2D(livecamera.width, livecamera.height, TextureFormat.RGBA32, false, true);
                    frame.SetPixels32(livecamera.GetPixels32());
                    byte[] binary = frame.EncodeToJPG();
                    Destroy(frame);
                    return binary;
                }
                return null;
            }
        }

        /// <summary>
        /// recordedframe is what gets shown; ownedRecordedFrame is only the texture this object
        /// created from bytes and must destroy.
        /// </summary>
        private Texture recordedframe;
        private Texture2D ownedRecordedFrame;
        public void SetRecordedFrame(Texture frame)
        {
            recordedframe = frame;
        }
        /// <summary>
        /// The old owned texture is destroyed only once the new bytes decode, so a failed load
        /// leaves the previous frame on screen.
        /// </summary>
        public void SetRecordedFrame(byte[] data, int width, int height)
        {
            Texture2D tex = new Texture2D(height, width);
            if (tex.LoadImage(data))
            {
                if (ownedRecordedFrame != null)
                    Destroy(ownedRecordedFrame);
                ownedRecordedFrame = tex;
                recordedframe = tex;
            }
            else
            {
                Destroy(tex);
                Debug.Log("Failed to load Image " + height + " by " + width);
            }
        }

        [NonSerialized]
        public VideoCache cache;

        


        /// <summary>
        /// A live camera shows the webcam only while it plays, a playback camera shows the recorded
        /// frame if set, and anything else shows NothingtoShow.
        /// </summary>
        public Texture texture => CurrentCamera.isLive && livecamera != null && livecamera.isPlaying ? livecamera : CurrentCamera.isPlayback && recordedframe != null ? recordedframe : NothingtoShow;
    }
}
