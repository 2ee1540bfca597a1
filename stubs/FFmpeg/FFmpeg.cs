// Stand-in for the FFmpeg plug-in (namespace FFmpeg): runs the `ffmpeg` program with the caller's command line and reports to the handler on the main thread; reports a failure where ffmpeg is not installed.
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace FFmpeg
{
    public interface IFFmpegHandler
    {
        void OnStart();

        void OnProgress(string msg);

        void OnFailure(string msg);

        void OnSuccess(string msg);

        void OnFinish();
    }

    public static class FFmpegParser
    {
        public static IFFmpegHandler Handler { get; set; }
    }

    public static class FFmpegCommands
    {
        /// <summary>
        /// Starts ffmpeg with these arguments and returns at once; the handler set in
        /// FFmpegParser.Handler hears OnStart, OnProgress per line ffmpeg logs, OnSuccess or
        /// OnFailure with the whole log, then OnFinish, each in a later frame.
        /// </summary>
        public static void DirectInput(string command)
        {
            var handler = FFmpegParser.Handler;
            FFmpegCallbacks.Ensure();
            Task.Run(() => Run(command, handler));
        }

        static void Run(string command, IFFmpegHandler handler)
        {
            if (handler == null)
            {
                handler = new NoHandler();
            }
            FFmpegCallbacks.Post(handler.OnStart);
            var log = new StringBuilder();
            try
            {
                var start = new ProcessStartInfo("ffmpeg", command)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                using (var process = Process.Start(start))
                {
                    process.StandardInput.Close();
                    string line;
                    while ((line = process.StandardError.ReadLine()) != null)
                    {
                        log.AppendLine(line);
                        var progress = line;
                        FFmpegCallbacks.Post(() => handler.OnProgress(progress));
                    }
                    process.WaitForExit();
                    var text = log.ToString();
                    var code = process.ExitCode;
                    if (code == 0)
                    {
                        FFmpegCallbacks.Post(() => handler.OnSuccess(text));
                    }
                    else
                    {
                        FFmpegCallbacks.Post(() => handler.OnFailure("ffmpeg exited with code " + code + "\n" + text));
                    }
                }
            }
            catch (Win32Exception e)
            {
                FFmpegCallbacks.Post(() => handler.OnFailure("ffmpeg could not be started (is it installed and on PATH?): " + e.Message));
            }
            FFmpegCallbacks.Post(handler.OnFinish);
        }

        class NoHandler : IFFmpegHandler
        {
            public void OnStart()
            {
            }

            public void OnProgress(string msg)
            {
            }

            public void OnFailure(string msg)
            {
            }

            public void OnSuccess(string msg)
            {
            }

            public void OnFinish()
            {
            }
        }
    }

    /// <summary>
    /// Hands the calls from ffmpeg's thread to the player loop.
    /// </summary>
    internal class FFmpegCallbacks : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static FFmpegCallbacks instance;

        public static void Ensure()
        {
            if (instance == null)
            {
                var host = new GameObject("FFmpeg");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<FFmpegCallbacks>();
            }
        }

        public static void Post(Action action)
        {
            queue.Enqueue(action);
        }

        void Update()
        {
            while (queue.TryDequeue(out var action))
            {
                action();
            }
        }
    }
}
