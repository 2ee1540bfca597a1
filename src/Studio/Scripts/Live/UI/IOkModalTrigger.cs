/*
 * Declares a way to show a warning message along with a caller-supplied onOk callback.
 */
using System;

namespace Studio.Scripts.Live.UI
{
    public interface IOkModalTrigger
    {
        void ShowWarning(string msg, Action onOk);
    }
}
