/*
 * Parses preview animation bytes on a background thread and hands the results back on the main
 * thread.
 */
using System;
using System.Threading;
using UnityEngine;

namespace Jalvorix.MotionLibrary
{
    class JalvorixAnimationImporter
    {
        /// <summary>
        /// Any exception from reading is logged and becomes a null result.
        /// </summary>
        static public JalvorixPreviewAnimation Import(byte[] data)
        {
            try
            {
                return AnimationPreviewReader.Read(data);
            }
            catch (Exception e)
            {
                MLDebug.LogException(e);
            }

            return null;
        }

        static public void GetAnimationClip(byte[] data, AnimationClip clip, Action<JalvorixPreviewAnimation, AnimationPlaceholder> onDone)
        {
            // The thread parses the bytes and builds the placeholder, then queues onDone onto the
            // main thread. Both values are null when parsing failed.
            var mainThread = (MainThread)DependencyInitializer.Get(typeof(MainThread));
            Thread t = new Thread(() =>
            {
                var motion = Import(data);
                var placeholder = motion == null ? null : AnimationPreviewReader.PreviewToPlaceholder(motion);

                mainThread.AddTaskToMainThread(() => { onDone.Invoke(motion, placeholder); });
            });
            // A background thread does not keep the process alive if the parse is still running at
            // exit.
            t.IsBackground = true;
            t.Start();
        }
    }
}
