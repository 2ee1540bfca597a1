/*
 * Times four file-hashing routines over every .srec file found under the default project path.
 * Start collects the file list once. The OnGUI buttons only set a flag, and Update clears that
 * flag and runs the matching test on the next frame. Each test hashes all files synchronously
 * within one frame, then stores the elapsed seconds as text that OnGUI shows beside its button.
 */
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public class HashTester : MonoBehaviour
    {
        /// <summary>
        /// Set by the GUI buttons or in the Inspector; each flag triggers one run and is then
        /// cleared.
        /// </summary>
        public bool testSha1 = false;
        public bool testSha256 = false;
        public bool testMd5 = false;
        public bool testCrc32 = false;
        /// <summary>
        /// Last measured duration, such as "1.234567 sec"; it stays empty until that test has run.
        /// </summary>
        string timeSha1 = "";
        string timeSha256 = "";
        string timeMd5 = "";
        string timeCrc32 = "";

        FileInfo[] files;
        private void Start()
        {
            string projectsFolderPath = SolutionUtils.defaultProjectPath;
            string pattern = "*.srec";

            DirectoryInfo d = new DirectoryInfo(projectsFolderPath);
            // Subfolders are searched too. Files added later are not picked up, because the list
            // is built only here.
            files = d.GetFiles(pattern, SearchOption.AllDirectories);

            Debug.LogError("Number of srec's to test hash on: " + files.Length);
        }

        private void Update()
        {
            // Clearing the flag before the call means one press runs one test, even if the test
            // takes several seconds.
            if (testSha1)   { testSha1 = false;     TestSha1(); }
            if (testSha256) { testSha256 = false;   TestSha256(); }
            if (testMd5)    { testMd5 = false;      TestMd5(); }
            if (testCrc32)  { testCrc32 = false;    TestCrc32(); }

        }


        void TestSha1()
        {
            Debug.LogError("Running Test..");
            // realtimeSinceStartup is wall-clock time that Time.timeScale does not affect, so the
            // difference covers the whole loop.
            float time = Time.realtimeSinceStartup;

            foreach (var file in files)
                HashComputer.ComputeSHA1(file);

            // Six decimals, so 0.25 seconds reads "0.250000 sec".
            timeSha1 = (Time.realtimeSinceStartup - time).ToString("0.000000") + " sec";
            Debug.LogError("Test took: " + timeSha1);
        }

        void TestSha256()
        {
            Debug.LogError("Running Test..");
            float time = Time.realtimeSinceStartup;

            foreach (var file in files)
                HashComputer.ComputeSHA256(file);

            timeSha256 = (Time.realtimeSinceStartup - time).ToString("0.000000") + " sec";
            Debug.LogError("Test took: " + timeSha256);
        }

        void TestMd5()
        {
            Debug.LogError("Running Test..");
            float time = Time.realtimeSinceStartup;

            foreach (var file in files)
                HashComputer.ComputeMD5(file);

            timeMd5 = (Time.realtimeSinceStartup - time).ToString("0.000000") + " sec";
            Debug.LogError("Test took: " + timeMd5);
        }

        void TestCrc32()
        {
            Debug.LogError("Running Test..");
            float time = Time.realtimeSinceStartup;

            foreach (var file in files)
                HashComputer.ComputeCrc32(file);

            timeCrc32 = (Time.realtimeSinceStartup - time).ToString("0.000000") + " sec";
            Debug.LogError("Test took: " + timeCrc32);
        }




        /// <summary>
        /// Each row has a 200 by 100 button at x 200 and its timing label at x 400, with rows 100
        /// pixels apart starting at y 200.
        /// </summary>
        void OnGUI()
        {
            // CRC32
            if (GUI.Button(new Rect(200, 200, 200, 100), "Test CRC32"))
                testCrc32 = true;
            GUI.Label(new Rect(400, 200, 100, 100), timeCrc32);


            // MD5
            if (GUI.Button(new Rect(200, 300, 200, 100), "Test MD5"))
                testMd5 = true;
            GUI.Label(new Rect(400, 300, 100, 100), timeMd5);


            // SHA1
            if (GUI.Button(new Rect(200, 400, 200, 100), "Test SHA1"))
                testSha1 = true;
            GUI.Label(new Rect(400, 400, 100, 100), timeSha1);


            // SHA256
            if (GUI.Button(new Rect(200, 500, 200, 100), "Test SHA256"))
                testSha256 = true;
            GUI.Label(new Rect(400, 500, 100, 100), timeSha256);
        }
    }
}
