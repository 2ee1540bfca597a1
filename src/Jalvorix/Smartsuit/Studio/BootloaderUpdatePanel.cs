/*
 * Runs the hub upgrade screen. Each frame, Update shows the one panel that matches the current
 * State and refreshes the two version labels. While no upgrade is running, it also derives the
 * state from the port list and the connecting flag. PerformUpgrade starts a coroutine that sends
 * up to three image files to the hub one after another. Each step writes the cached port into
 * comName, starts USBHubManager.TryHubUpgrade, and polls flags that the callback sets. Any failed
 * or missing step ends in FAIL_SUIT, and the third step's success ends in DONE_SUIT. A countdown
 * drives the progress bar.
 */
using Jalvorix.Smartsuit.Usb;
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static Jalvorix.Smartsuit.Usb.HubConfiguration;

namespace Jalvorix.Smartsuit.Studio
{
    public class BootloaderUpdatePanel : MonoBehaviour
    {
        /// <summary>
        /// There is one panel per State, and Update activates only the panel that matches the
        /// current state.
        /// </summary>
        public GameObject noSuitPanel;
        public GameObject connectingPanel;
        public GameObject reviewPanel;
        public GameObject upgradePanel;
        public GameObject donePanel;
        public GameObject failPanel;

        public StringVariable comName;
        public BoolVariable hubProcessing;
        public BoolVariable hubConnecting;
        public StudioStringData coms;

        public Button upgradeButton;
        public Image upgradeFiller;

        public Text suitBootloader;
        public Text availableBootloader;

        /// <summary>
        /// Both values are in seconds and only size the progress-bar estimate. They don't limit how
        /// long a step may take.
        /// </summary>
        public float timeToUpgrade = 85;
        public float timeForFirstStep = 25;

        /// <summary>
        /// The order matters: Update treats the first three values, (int)state below 3, as states
        /// it may recompute. UPGRADING_SUIT, DONE_SUIT and FAIL_SUIT are left alone until the
        /// coroutine or Retry changes them.
        /// </summary>
        private enum State
        {
            NO_SUIT, CONNECTING_SUIT, REVIEW_SUIT, UPGRADING_SUIT, DONE_SUIT, FAIL_SUIT
        }

        private State state;
        /// <summary>
        /// The three files are sent in this order. The second file also supplies the "available"
        /// bootloader version shown in the label.
        /// </summary>
        private string file1Path => CrossPlatform.PathStreaming("Studio", "Bootloader", "Smartsuitpro_hub_upgrade_bootloader_v0.0.2-custom.sfh");
        private string file2Path => CrossPlatform.PathStreaming("Studio", "Bootloader", "Smartsuitpro_hub_bootloader_v1_0_2-release.sbh");
        private string file3Path => CrossPlatform.PathStreaming("Studio", "hub_firmware.sfh");

        /// <summary>
        /// currTimeToUpgrade counts down from maxTime, and the ratio between them sets
        /// upgradeFiller.
        /// </summary>
        private float currTimeToUpgrade;
        private float maxTime;
        /// <summary>
        /// Holds the port picked in PerformUpgrade, which is written back into comName before each
        /// step.
        /// </summary>
        private string comname;
        [SerializeField] HubIdsReference _hubIds;

        void Start()
        {
            state = State.NO_SUIT;
        }

        void Update()
        {
            noSuitPanel.SetActive(state == State.NO_SUIT);
            connectingPanel.SetActive(state == State.CONNECTING_SUIT);
            reviewPanel.SetActive(state == State.REVIEW_SUIT);
            upgradePanel.SetActive(state == State.UPGRADING_SUIT);
            donePanel.SetActive(state == State.DONE_SUIT);
            failPanel.SetActive(state == State.FAIL_SUIT);

            // Upgrading is possible only while at least one port is listed.
            upgradeButton.interactable = coms.Count > 0;

            // Keeps only the first line of each label as its caption and replaces everything after
            // it with the version. This is why the text doesn't grow even though it is rewritten
            // every frame.
            suitBootloader.text = suitBootloader.text.Split('\n')[0] + "\n" + _hubIds.Value.bootloader.ToVersion();
            availableBootloader.text = availableBootloader.text.Split('\n')[0] + "\n" + HubConfiguration.GetFirmwareVersion(file2Path).ToVersion();
            

            // Only NO_SUIT, CONNECTING_SUIT and REVIEW_SUIT are recomputed here, from the port
            // count, comName and hubConnecting.
            if ((int)state < 3)
            {
                if(coms.Count == 0)
                {
                    state = State.NO_SUIT;
                    return;
                }

                // With no port selected, the first listed port is chosen and TryGet is called with
                // an empty callback. The CONNECTING_SUIT set here is overwritten in the same frame
                // by the hubConnecting check below.
                if(String.IsNullOrEmpty(comName.Value))
                {
                    comName.Value = coms.Data[0].AsValue();
                    USBHubManager.TryGet((d, u) =>
                    {

                    });
                    state = State.CONNECTING_SUIT;
                }

                if(hubConnecting.Value)
                {
                    state = State.CONNECTING_SUIT;
                } else
                {
                    state = State.REVIEW_SUIT;
                }
            }

            // Example: with the defaults and the first step included, maxTime is 85 + 25 = 110.
            // After 55 seconds, currTimeToUpgrade is 55 and the fill is 1 - 55/110 = 0.5.
            if(state == State.UPGRADING_SUIT)
            {
                currTimeToUpgrade -= Time.deltaTime;
                upgradeFiller.fillAmount = 1 - currTimeToUpgrade / maxTime;
            }
        }

        /// <summary>
        /// Returns to a recomputable state, so the next Update derives the panel again from the
        /// connection.
        /// </summary>
        public void Retry()
        {
            state = State.REVIEW_SUIT;
        }

        /// <summary>
        /// Always uses the first listed port, not the one already in comName.
        /// </summary>
        public void PerformUpgrade()
        {
            if (coms.Count == 0)
                return;

            comname = coms.Data[0].AsValue();
            Debug.Log(_hubIds.Value.firmware);
            // The first step is skipped only when the hub firmware version, as a string, equals
            // "243".
            StartCoroutine(UpgradeBootloaderAndHub(_hubIds.Value.firmware.ToVersion().ToString() != "243"));
        }

        /// <summary>
        /// Each step waits for its callback, then waits 5 seconds and for hubProcessing to clear
        /// before the next step, so two files never overlap on the hub.
        /// </summary>
        private IEnumerator UpgradeBootloaderAndHub(bool performFirstStep)
        {
            state = State.UPGRADING_SUIT;

            currTimeToUpgrade = timeToUpgrade;
            maxTime = timeToUpgrade;
            Debug.Log("Will perform first step : " + performFirstStep);

            // The optional first step adds its time to both the countdown and the total, which
            // keeps the bar's ratio consistent.
            if (performFirstStep)
            {
                currTimeToUpgrade += timeForFirstStep;
                maxTime += timeForFirstStep;
                Debug.Log("Will wait : " + currTimeToUpgrade + " seconds");
                Debug.Log("Performing long upgrade step 1");

                // These locals are captured by the callback, which may run in a later frame, so
                // the loop below polls them once per frame.
                var readyForStep2 = false;
                var step1Failed = false;
                if (File.Exists(file1Path))
                {
                    Debug.Log("1.Status: Doing it");
                    comName.Value = comname;
                    USBHubManager.TryHubUpgrade(file1Path, (success , status) =>
                    {
                        Debug.Log("1. Status: " + status.error);
                        if (status.error == (uint)UpgradeStatus.Error.NONE)
                        {
                            readyForStep2 = true;
                        }
                        else
                        {
                            step1Failed = true;
                        }
                    });
                }
                else
                {
                    Debug.Log("1.no file found");
                    step1Failed = true;
                }

                while (!readyForStep2)
                {
                    if(step1Failed)
                    {
                        state = State.FAIL_SUIT;
                        yield break;
                    }
                    yield return null;
                }

                yield return new WaitForSeconds(5);

                while (hubProcessing.Value)
                {
                    yield return null;
                }
            }

            Debug.Log("Performing long upgrade step 2");
            var readyForStep3 = false;
            var step2Failed = false;
            if (File.Exists(file2Path))
            {
                Debug.Log("2.Status: Doing it");
                comName.Value = comname;
                USBHubManager.TryHubUpgrade(file2Path, (success, status) =>
                {
                    Debug.Log("2.Status: " + status.error);
                    // Step 2 counts HASH_MISMATCH as success, as well as NONE.
                    if (status.error == (uint)UpgradeStatus.Error.NONE || status.error == (uint)UpgradeStatus.Error.HASH_MISMATCH)
                    {
                        readyForStep3 = true;
                    }
                    else
                    {
                        step2Failed = true;
                    }
                });
            }
            else
            {
                Debug.Log("2.no file found");
                step2Failed = true;
            }

            while (!readyForStep3)
            {
                if (step2Failed)
                {
                    state = State.FAIL_SUIT;
                    yield break;
                }
                yield return null;
            }

            yield return new WaitForSeconds(5);

            while (hubProcessing.Value)
            {
                yield return null;
            }

            Debug.Log("Performing long upgrade step 3");
            var step3Succeed = false;
            var step3Failed = false;
            if (File.Exists(file3Path))
            {
                comName.Value = comname;
                Debug.Log("3.Status: Doing it " + file3Path);
                USBHubManager.TryHubUpgrade(file3Path, (success, status) =>
                {
                    Debug.Log("3.Status: " + status.error);
                    if (status.error == (uint)UpgradeStatus.Error.NONE)
                    {
                        step3Succeed = true;
                    }
                    else
                    {
                        step3Failed = true;
                    }
                });
            }
            else
            {
                Debug.Log("3.no file found");
                step3Failed = true;
            }

            // This loop leaves only through failure or step3Succeed becoming true.
            while (!step3Succeed)
            {
                if (step3Failed)
                {
                    state = State.FAIL_SUIT;
                    yield break;
                }
                yield return null;
            }
            Debug.Log("Success? " + step3Succeed);
            // On success the selected port is cleared. If Retry later brings the state below
            // UPGRADING_SUIT, Update picks the first port again and calls TryGet.
            comName.Value = "";
            state = step3Succeed ? State.DONE_SUIT : State.FAIL_SUIT;
        }
    }
}
