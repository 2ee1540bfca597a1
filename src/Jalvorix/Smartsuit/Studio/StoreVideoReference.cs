/*
 * Scriptable store that writes captured frames to a temporary cache folder and turns them into a
 * video with FFmpeg. Init must run first: it registers this object as the FFmpeg handler and
 * builds the cache folder, the per-frame image path pattern, the audio path and the default output
 * path. CreateTempImage writes each frame as a numbered JPEG. CreateVideo saves any recorded audio
 * as a WAV, builds the FFmpeg command and sets storingVideo. OnFinish deletes the cache folder,
 * clears storingVideo and raises _videoReferenceStored.
 */
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using System.IO;
using UnityEngine;
using System.Text;
using System.Globalization;
using FFmpeg;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "StoreVideoReferenceFile.Asset", menuName = "Studio/Stores/VideoReference file", order = 11)]
    public class StoreVideoReference : SourceStore, IFFmpegHandler
    {
        #region Private fields

        [SerializeField] private DataSourceVideo VideoData;
        [SerializeField] private DataSourceAudio AudioData;
        [SerializeField] private IntVariable FPS;
        [SerializeField] private BoolReference storingVideo;
        [SerializeField] private StudioEvent _videoReferenceStored;

        /// <summary>
        /// Filled with the frame number, so frame 12 is stored as 12_Frame.jpg in the cache folder.
        /// </summary>
        private const string FILE_FORMAT = "{0}_Frame.jpg";
        private const string SOUND_NAME = "RecordedAudio.wav";
        private const string VIDEO_NAME = "ScreenCapture.mp4";

        private string cashDir;
        private string imgFilePathFormat;
        private string firstImgFilePath;
        private string soundPath;
        private string outputVideoPath;

        private const int charsLimit = 2000;

        private System.Action<string> onOutput;
        private System.Action<string> onFinish;

        /// <summary>
        /// The frame rate passed to FFmpeg and the duration used to limit the output, both read
        /// when the command is built.
        /// </summary>
        private float actualFPS => FPS.Value;
        private float totalTime => VideoData.cache.Duration;

        #endregion

        #region Obsolete

        public void CreateTempSession(string takename)
        {
            return;
        }

        private void SaveTempImage(Texture2D frame, float time)
        {
            return;
        }

        private void SaveTempAudio(float[] data, float time, int index)
        {
            return;
        }

        private void StoreSession(string recordingpath)
        {
            return;
        }

        private void Load(string path)
        {
            LoadVideo(path);
            LoadAudio(path);
        }

        private void LoadAudio(string path)
        {
            return;
        }

        private void LoadVideo(string path)
        {
            return;
        }

        #endregion

        #region Save - Will be triggered by Action

        public bool Save(string path)
        {
            return false;
        }

        #endregion

        #region I FFmpegHandler

        public void OnStart() => Debug.Log("FFmpegHandler.Start");

        public void OnProgress(string msg) => Debug.Log("FFmpegHandler.Progress: " + msg);

        public void OnFailure(string msg) => Debug.Log("FFmpegHandler.Failure: " + msg);

        public void OnSuccess(string msg)
        {
            Debug.Log("FFmpegHandler.Success: " + msg);
            // Keeps the last success message in the inspector-visible msg field.
            this.msg = msg;
        }

        public void OnFinish()
        {
            Debug.Log("FFmpegHandler.Finish");
            // The cached frames and WAV are deleted here, so they cannot be reused once FFmpeg
            // reports it has finished.
            Clear();
            storingVideo.Value = false;
            _videoReferenceStored.Raise();
        }

        [Multiline(10)] public string msg;

        private void Output(string msg)
        {

        }

        public void Finish(string outputVideo)
        {
            Debug.Log($"Video saved to: {outputVideo}");
            string path = "file://" + outputVideo;
        }

        #endregion

        #region Public Func

        public void MakeAwake() => Init();

        public void Init()
        {
            FFmpegParser.Handler = this;
            cashDir = Path.Combine(Application.temporaryCachePath, "RecordingCash");
            Debug.LogError("cashDir for video? " + cashDir);
            imgFilePathFormat = Path.Combine(cashDir, FILE_FORMAT);
            // The frame slot is filled with the %0d pattern instead of a number, which FFmpeg's
            // image2 input expands to read the numbered frames.
            firstImgFilePath = string.Format(imgFilePathFormat, "%0d");
            soundPath = Path.Combine(cashDir, SOUND_NAME);
            // The default output sits in the temporary cache path itself, outside cashDir, so
            // Clear does not delete it.
            outputVideoPath = Path.Combine(Application.temporaryCachePath, VIDEO_NAME);
            msg = "";
        }

        private void Clear()
        {
            if (Directory.Exists(cashDir))
            {
                Directory.Delete(cashDir, true);
            }
        }

        public void CreateTempImage(byte[] data, uint frame)
        {
            // Created on demand because Clear removes the folder after each video.
            if (!Directory.Exists(cashDir))
            {
                Directory.CreateDirectory(cashDir);
            }

            File.WriteAllBytes(string.Format(imgFilePathFormat, frame), data);
        }

        /// <summary>
        /// Empty when the frame's image is not in the cache folder.
        /// </summary>
        public byte[] ReadTempImage(uint frame)
        {
            string path = string.Format(imgFilePathFormat, frame);
            return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }

        private void CreateTemp()
        {
            if (AudioData.recorded != null)
            {
                SavWav.Save(soundPath, AudioData.recorded);
            }

            if (!Directory.Exists(cashDir))
            {
                Directory.CreateDirectory(cashDir);
            }
        }

        [ContextMenu("SaveVideoToDisc")]
        public void CreateVideo(string path = "")
        {
            StringBuilder builder = new StringBuilder();
            // A non-empty path replaces the stored output path, and the new path stays in place
            // for later calls.
            if (!string.IsNullOrEmpty(path))
            {
                outputVideoPath = path;
            }

            Debug.Log($"firstImgFilePath: {firstImgFilePath}");
            Debug.Log($"soundPath: {soundPath}");
            Debug.Log($"outputVideoPath: {outputVideoPath}");

            CreateTemp();
            // InvariantCulture keeps a dot as the decimal separator whatever the system locale, so
            // FFmpeg can parse the numbers.
            builder.Append("-y -framerate ").Append(actualFPS.ToString(CultureInfo.InvariantCulture)).Append(" -f image2 -i ")
                .Append(AddQuotation(firstImgFilePath));
            if (AudioData && AudioData.recorded)
            {
                // Audio is added as a second input only when a recording exists, and -ss 0 -t
                // limits the output to totalTime seconds.
                builder.Append(" -i ").Append(AddQuotation(soundPath)).Append(" -ss 0 -t ").Append(totalTime.ToString(CultureInfo.InvariantCulture));
            }

            builder.Append(" -vcodec libx264 -crf 25 -pix_fmt yuv420p ").Append(AddQuotation(outputVideoPath));
            Debug.Log(builder.ToString());
            Debug.Log($"actualFPS {actualFPS.ToString()}");
            Debug.Log($"totalTime {totalTime.ToString()}");

            // Stays true until OnFinish clears it.
            storingVideo.Value = true;


            FFmpegCommands.DirectInput(builder.ToString());
        }

        private string AddQuotation(string path)
        {
            // An empty path throws. A path already starting with a quote is returned unchanged;
            // any other path is wrapped so that spaces survive in the command line.
            if (string.IsNullOrEmpty(path))
            {
                throw new System.Exception("Empty path.");
            }

            if (path[0] != '\"')
            {
                return "\"" + path + "\"";
            }
            else
            {
                return path;
            }
        }


        #endregion
    }
}
