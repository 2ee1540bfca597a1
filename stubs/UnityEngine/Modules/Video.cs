// Stand-in for Unity's VideoPlayer: keeps its settings and play state; it decodes no video, so it never becomes prepared and has no texture.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoTimeReference { Freerun = 0, InternalTime = 1, ExternalTime = 2 }

    public sealed class VideoPlayer : Behaviour
    {
        AudioSource[] _targets = new AudioSource[1];
        public VideoSource source;
        public string url = "";
        public VideoRenderMode renderMode = VideoRenderMode.MaterialOverride;
        public RenderTexture targetTexture;
        public VideoTimeReference timeReference;
        public double externalReferenceTime;
        public float playbackSpeed = 1f;
        public bool skipOnDrop = true;
        public bool isLooping;
        public double time;
        public long frame = -1;

        public Texture texture => null;
        public bool isPrepared => false;
        public bool isPlaying { get; private set; }
        public ulong frameCount => 0;
        public float frameRate => 0f;
        public double length => 0;

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            if (trackIndex >= _targets.Length)
            {
                System.Array.Resize(ref _targets, trackIndex + 1);
            }
            _targets[trackIndex] = source;
        }

        public void Prepare()
        {
        }

        /// <summary>
        /// Play marks the player as playing at once, but time and frame never advance and
        /// isPrepared stays false; Unity prepares first, then advances them.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
            frame = -1;
        }
    }
}
