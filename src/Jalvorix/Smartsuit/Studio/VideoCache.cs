/*
 * Describes a cached video: its size, frame rate, duration and byte size, plus a list of frames.
 * Each frame pairs a timestamp with a frame value, and searches and time lookups read that
 * timestamp through GetValue and ITime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [Serializable]
    public struct VideoCache
    {
        public int Height;
        public int Width;
        float fps;
        public float FPS
        {
            get { return fps; }
            // Only the constructor sets the rate, so a cache keeps the fps it was made with.
            private set => this.fps = value;
        }
        public float Duration;
        public uint bytesSize;
        /// <summary>
        /// Reads Frames.Count, so a VideoCache needs the list the constructor creates before this
        /// or LastFrame is used.
        /// </summary>
        public int frames => this.Frames.Count;

        public List<VideoFrame> Frames;

        public VideoCache(float fps, int width, int height) : this()
        {
            this.Height = height;
            this.Width = width;
            this.FPS = fps;
            this.Duration = 0;
            this.bytesSize = 0;
            this.Frames = new List<VideoFrame>();
        }

        public uint LastFrame()
        {
            // An empty list gives 0, the same value a first frame numbered 0 gives, so 0 alone
            // does not show that frames exist.
            if (frames > 0)
            {
                return Frames[Frames.Count - 1].frame;
            }

            return 0;
        }
    }

    public class VideoFrame : IFloatSearchable, ITime
    {
        public uint frame; //Frame contant value
        public float time; //Frame timestamp

        public VideoFrame(float time, uint frame)
        {
            this.time = time;
            this.frame = frame;
        }

        float ITime.Timestamp
        {
            // Both ITime.Timestamp and GetValue return the frame's time, so a search by value is a
            // search by timestamp.
            get { return this.time; }
        }

        /**
         * Interface search
         */
        public float GetValue()
        {
            return this.time;
        }
        
        public bool LoadImage(Texture2D tex)
        {
            return true;
        }
    }
}
