// Stand-in for Unity's Application: paths, flags a host may set, Quit (asks the stand-in's player loop to stop) and the log event.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        static string dataFolder;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static event Action quitting;

        public static event Func<bool> wantsToQuit;

        public static event Action<bool> focusChanged;

        public static bool isEditor { get; set; } = true;

        public static bool isPlaying { get; set; } = true;

        public static bool isFocused { get; set; } = true;

        public static bool isBatchMode { get; set; }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform { get; set; } = Environment.OSVersion.Platform == PlatformID.Win32NT
            ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string version { get; set; } = "1.0";

        public static string unityVersion
        {
            get { return "2019.4.40f1"; }
        }

        public static string productName { get; set; } = "Studio";

        public static string companyName { get; set; } = "DefaultCompany";

        public static string identifier { get; set; } = "com.DefaultCompany.Studio";

        public static string buildGUID
        {
            get { return ""; }
        }

        /// <summary>
        /// Unity points this at the game's own data folder (Assets in the Editor); here it is the
        /// app's base directory with any trailing slash removed.
        /// </summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static string DataFolder
        {
            get
            {
                if (dataFolder != null)
                    return dataFolder;
                var env = Environment.GetEnvironmentVariable("STUDIO_DATA_PATH");
                if (!string.IsNullOrEmpty(env))
                    return env;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), companyName, productName);
            }
            set { dataFolder = value; }
        }

        /// <summary>
        /// Not Unity's per-platform folder: it is the set DataFolder, else STUDIO_DATA_PATH, else
        /// LocalApplicationData/companyName/productName, created on each read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(DataFolder);
                return DataFolder;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                var p = Path.Combine(DataFolder, "Cache");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void Quit()
        {
            Quit(0);
        }

        /// <summary>
        /// Unity ignores Quit in the Editor; here it stops the loop even while isEditor is true,
        /// and exitCode is unused.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> ask in wantsToQuit.GetInvocationList())
                    if (!ask())
                        return;
            quitting?.Invoke();
            Player.QuitRequested = true;
        }

        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static bool HasProLicense()
        {
            return false;
        }

        /// <summary>
        /// Always false, unlike Unity, which returns true for a scene in the build.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(int levelIndex)
        {
            return false;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void SetFocus(bool focus)
        {
            isFocused = focus;
            focusChanged?.Invoke(focus);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = 18
    }
}
