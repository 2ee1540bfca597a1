/*
 * Runs a scripted diagnostic capture that records three short sessions from every live suit, each
 * under a different combination of data-stream requests, and shows its progress.
 * StartDebugRecording stops any running capture and launches the DebugProcess coroutine, which
 * moves state from IDLE to PROCESSING to DONE. Every frame, Update reads that state to toggle
 * buttons and containers and to drive the countdown bar. The first recording's folder is kept so
 * OpenExportFolder can open it.
 */
using System.Collections;
using System.Collections.Generic;
using NorreNix;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class DebugRecorderPanel : StudioPanel
    {
        public RecInfoReference activeRecording;
        public BoolReference isRecording;

        /// <summary>
        /// Expected length of DebugProcess in seconds: twelve one-second waits plus three 10-second
        /// captures add up to 42, so the bar fills at about the moment the coroutine finishes.
        /// </summary>
        public float totalTime = 42;
        public static DebugRecorderPanel I;

        private enum ProgressState
        {
            IDLE,
            PROCESSING,
            DONE
        }

        private ProgressState state;

        public Image progress;
        public GameObject progressContainer;
        public Button startProgressButton;
        public Button doneButton;
        public Text countDownTxt;
        public Text filesTxt;

        public GameObject filesContainer;
        public GameObject introContainer;

        public Button closeBtn;

        private float currTotalTime;

        void Awake()
        {
            I = this;
        }

        // Start is called before the first frame update
        void Start()
        {
            base.Start();
            HidePanel();
        }

        public override void ShowPanel()
        {
            base.ShowPanel();
            // Returning to IDLE means a panel reopened after a finished run shows the start button
            // again instead of the file list.
            state = ProgressState.IDLE;
        }

        public void StartDebugRecording()
        {
            // An ongoing user capture is stopped first, because the coroutine starts its own
            // captures through the same recorder.
            if (isRecording.Value)
            {
                SuitDataRecorder.I.StopCapture();
            }

            currTotalTime = totalTime;
            StartCoroutine(DebugProcess());
        }

        private string folder = "";

        public void DoneClicked()
        {
            HidePanel();
        }

        // Update is called once per frame
        void Update()
        {
            progressContainer.gameObject.SetActive(state == ProgressState.PROCESSING);
            startProgressButton.gameObject.SetActive(state == ProgressState.IDLE);
            doneButton.gameObject.SetActive(state == ProgressState.DONE);


            filesContainer.SetActive(state == ProgressState.DONE);
            introContainer.SetActive(state == ProgressState.IDLE || state == ProgressState.PROCESSING);
            // Closing is blocked only while PROCESSING.
            closeBtn.interactable = (state == ProgressState.IDLE || state == ProgressState.DONE);

            if (state == ProgressState.PROCESSING)
            {
                currTotalTime -= Time.deltaTime;
                // For example, with totalTime 42 and 30.5 s left, fill is 1 - 30.5/42 ≈ 0.27, and
                // the label rounds up, (int)30.5 + 1 giving "31 s".
                progress.fillAmount = 1 - currTotalTime / totalTime;
                countDownTxt.text = ((int) currTotalTime + 1) + " s";
            }
        }

        public void OpenExportFolder()
        {
            Jalvorix.CrossPlatform.OpenInExplorer(folder);
        }

        /// <summary>
        /// Before each capture, the coroutine requests a data format and then a body mode, with a
        /// one-second wait after each request and before recording starts. Each file name is read
        /// from activeRecording and appended to filesTxt before StopCapture is called.
        /// </summary>
        System.Collections.IEnumerator DebugProcess()
        {
            filesTxt.text = "Recorded files:\n";
            state = ProgressState.PROCESSING;
            yield return new WaitForSeconds(1);
            foreach (var suit in LiveAliveSuits)
            {
                suit.RequestRawData();
            }

            yield return new WaitForSeconds(1);
            foreach (var suit in LiveAliveSuits)
            {
                suit.RequestNoBodyData();
            }

            yield return new WaitForSeconds(1);
            SuitDataRecorder.I.StartCapture("debug-rec-rnb");
            float countDown = 10;
            // The countdown subtracts frame time, so each capture lasts slightly over 10 seconds
            // and ends on the first frame where the remainder drops below zero.
            while (countDown >= 0)
            {
                countDown -= Time.deltaTime;
                yield return null;
            }

            filesTxt.text += activeRecording.Value.filename + "\n";
            // Only the first recording's parent folder is stored for OpenExportFolder.
            folder = Jalvorix.CrossPlatform.ParentFolder(activeRecording.Value.fullpath);
            SuitDataRecorder.I.StopCapture();


            ////// FUSED

            yield return new WaitForSeconds(1);
            foreach (var suit in LiveAliveSuits)
            {
                suit.RequestFusedData();
            }

            yield return new WaitForSeconds(1);
            foreach (var suit in LiveAliveSuits)
            {
                suit.RequestBodyData();
            }

            yield return new WaitForSeconds(1);
            // Second capture: fused data with body data.
            SuitDataRecorder.I.StartCapture("debug-rec-fb");
            countDown = 10;
            while (countDown >= 0)
            {
                countDown -= Time.deltaTime;
                yield return null;
            }

            filesTxt.text += activeRecording.Value.filename + "\n";
            SuitDataRecorder.I.StopCapture();


            yield return new WaitForSeconds(1);
            foreach (var suit in LiveAliveSuits)
            {
                suit.RequestFusedData();
            }

            yield return new WaitForSeconds(1);
            foreach (var suit in LiveAliveSuits) suit.RequestNoBodyData();
            yield return new WaitForSeconds(1);
            // Third capture: fused data without body data.
            SuitDataRecorder.I.StartCapture("debug-rec-fnb");
            countDown = 10;
            while (countDown >= 0)
            {
                countDown -= Time.deltaTime;
                yield return null;
            }

            filesTxt.text += activeRecording.Value.filename + "\n";
            SuitDataRecorder.I.StopCapture();

            // After the last capture, every suit is switched back to fused data with body data,
            // the same pair requested before the second capture, and only then does state become
            // DONE.
            yield return new WaitForSeconds(1);
            foreach (var suit in LiveAliveSuits)
            {
                suit.RequestFusedData();
            }

            yield return new WaitForSeconds(1);
            foreach (var suit in LiveAliveSuits) suit.RequestBodyData();
            yield return new WaitForSeconds(1);
            state = ProgressState.DONE;
        }
    }
}
