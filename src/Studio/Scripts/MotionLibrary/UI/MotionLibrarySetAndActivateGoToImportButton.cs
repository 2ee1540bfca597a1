/*
 * Shows a go-to-import button once no import is running, points its directory opener at the given
 * path, and hides it again after 5 seconds. The wait polls _currentlyImporting every 10 ms.
 * CancelCountDownProcess cancels the pending hide and leaves the button shown.
 */
using NorreNix;
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Studio.Scripts.MotionLibrary.UI
{
    public class MotionLibrarySetAndActivateGoToImportButton : MonoBehaviour
    {
        
        [SerializeField]
        private OpenDirectoryInExplorer directoryManager;
        [SerializeField]
        private GameObject button;
        [SerializeField]
        private BoolVariable _currentlyImporting;

        private CancellationTokenSource cts;

        private bool isDoneImporting => !_currentlyImporting.Value;

        public async void SetAndActivateGoToImportButton(string path)
        {
            // Each call replaces the source, so a cancel reaches only the latest call; cancelling
            // during the polling wait makes the countdown throw at once.
            cts = new CancellationTokenSource();

            while (!isDoneImporting)
            {
                await Task.Delay(10);
            }

            button.SetActive(true);
            directoryManager.CurrentDirectory = path;

            try
            {
                await CountDownToDisable(cts.Token);
            }
            catch (OperationCanceledException) { }
            cts = null;
        }

        private async Task CountDownToDisable(CancellationToken ct)
        {
            TimeSpan ts = TimeSpan.FromSeconds(5);
            await Task.Delay(ts, ct);
            button.SetActive(false);
        }

        public void CancelCountDownProcess()
        {
            cts?.Cancel();
        }


    }
}
