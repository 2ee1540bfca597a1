/*
 * Lists `.mlcsv` exports found on disk and the keys of a cloud bucket side by side, with one
 * StudioAwsFileRow per entry, and lets the user upload, download, delete and browse folders.
 * StudioAwsPanel caches the full key list from StudioAwsService in cloudFiles. It then builds rows
 * only for direct children of absolutePath. A local file counts as already uploaded when some key
 * ends with "/" plus its content-hash name. Rows call back into the panel after an upload or
 * delete so the list is fetched again, and folder rows move the panel by calling SetPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using NorreNix;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// One list entry, either a local file or a cloud key. UpdateUI switches its buttons and loader
    /// on and off from isCloud, LivesInCloud and uploading.
    /// </summary>
    public class StudioAwsFileRow : MonoBehaviour
    {
        public Text pathTxt;
        public string exportPath { get; private set; }
        public string path { get; private set; }
        public bool isCloud { get; private set; }
        public bool uploading { get; private set; }

        /// <summary>
        /// Init writes this field directly so no UI is touched before Start. Later changes go
        /// through LivesInCloud, which also refreshes the buttons.
        /// </summary>
        private bool livesInCloud;
        public bool LivesInCloud
        {
            get { return livesInCloud; }
            set
            {
                livesInCloud = value;
                UpdateUI();
            }
        }


        public GameObject uploadButton;
        public GameObject deleteButton;
        public GameObject loader;
        public GameObject openButton;
        public GameObject downloadButton;

        /// <summary>
        /// A fixed label shown instead of a name derived from path. The panel sets it to ".." for
        /// the parent-folder row.
        /// </summary>
        private string display;
        /// <summary>
        /// Must run before Start, which reads service, path and exportPath. The panel calls it
        /// right after Instantiate, so that order holds.
        /// </summary>
        public void Init(string exportPath, string path, bool isCloud, bool livesInCloud, StudioAwsService service, StudioAwsPanel panel)
        {
            this.exportPath = exportPath;
            this.path = path;
            this.isCloud = isCloud;
            this.livesInCloud = livesInCloud;
            uploading = false;
            this.service = service;
            this.panel = panel;
        }

        public void Init(string exportPath, string path, string display, bool isCloud, bool livesInCloud, StudioAwsService service, StudioAwsPanel panel)
        {
            this.display = display;
            Init(exportPath, path, isCloud, livesInCloud, service, panel);
        }

        StudioAwsService service;
        StudioAwsPanel panel;
        // Start is called before the first frame update
        void Start()
        {
            // A row that never received a service through Init hides itself instead of building
            // its label.
            if (!service)
            {
                gameObject.SetActive(false);
                return;
            }
            Debug.Log("Setting up row for " + path);
            pathTxt.text = GetDisplayFileName();
            UpdateUI();
        }

        string GetDisplayFileName()
        {
            if (display != null)
            {
                return display;
            }
            if (isCloud)
            {

                return GetCloudName();
            }

            // Local rows show the path relative to the export folder: with exportPath "C:/exp" and
            // path "C:/exp/a.mlcsv" the label is "/a.mlcsv".
            return path.Substring(exportPath.Length);
        }

        /// <summary>
        /// Builds the label for a cloud key. A folder key (trailing slash) is shown as
        /// CrossPlatform.Filename of the key without the slash, with the slash put back. For a file
        /// name containing more than one dot, the text before the first dot is dropped, so
        /// "h.take.mlcsv" becomes ".take.mlcsv".
        /// </summary>
        string GetCloudName()
        {
            string path = this.path;
            bool dir = false;
            if (path.EndsWith("/"))
            {
                dir = true;
                // Uses this.path's length, which still equals the local copy's length here, so
                // only the trailing slash is cut.
                path = path.Substring(0, this.path.Length - 1);
            }
            if (!dir)
            {
                string filename = CrossPlatform.Filename(path);
                if (filename.Count(f => f == '.') > 1)
                {
                    int index = filename.IndexOf('.');
                    return filename.Substring(index);
                }
                return filename;
            }
            else
            {
                return CrossPlatform.Filename(path) + "/";
            }
        }

        void UpdateUI()
        {
            // Upload is offered only for a local file that is not yet in the bucket and not
            // mid-transfer. Open applies to cloud folders and the empty root key, and download
            // applies to every other cloud key.
            uploadButton.SetActive(!isCloud && !LivesInCloud && !uploading);
            deleteButton.SetActive(isCloud);
            loader.SetActive(uploading);
            openButton.SetActive(isCloud && (path.EndsWith("/") || path == ""));
            downloadButton.SetActive(isCloud && !path.EndsWith("/") && !string.IsNullOrEmpty(path));
        }

        public void UploadFile()
        {
            // Set before the request so the UpdateUI call below shows the loader at once. The
            // callback clears it, sets LivesInCloud from the upload result and asks the panel to
            // refetch.
            uploading = true;
            // panel.absolutePath is either "" or ends with "/" (see SetPath), so the service
            // appending the hash name yields a key inside the current folder.
            service.PostObject(panel.absolutePath, path, (result) =>
            {
                uploading = false;
                LivesInCloud = result;
                panel.RefreshCloud();
            });
            UpdateUI();
        }
        public void DownloadFile()
        {
            // Reuses the uploading flag so the loader also shows during a download.
            uploading = true;
            // Saves under the streaming-assets Studio/Models folder using the key's file name,
            // replacing an existing file of that name.
            service.GetObject(path, CrossPlatform.PathStreaming("Studio", "Models", CrossPlatform.Filename(path)), (result) =>
            {
                uploading = false;
                UpdateUI();
            });
            UpdateUI();
        }
        public void DeleteFile()
        {
            // The panel refetches whether or not the delete succeeded, so after a failed delete
            // the row stays listed.
            service.DeleteObject(path, (result) =>
            {
                panel.RefreshCloud();
            });
        }

        public void OpenFolder()
        {
            // For the ".." row, path is the parent folder, so this walks up one level.
            panel.SetPath(path);
        }
    }


    public class StudioAwsPanel : StudioPanel
    {


        StudioAwsService _service;
        /// <summary>
        /// Looked up lazily, and looked up again whenever the cached reference compares as
        /// destroyed under Unity's null check.
        /// </summary>
        StudioAwsService Service
        {
            get
            {
                if (!_service)
                {
                    _service = FindObjectOfType<StudioAwsService>();
                }
                return _service;
            }
        }

        public static StudioAwsPanel I;



        /// <summary>
        /// The current cloud folder: "" for the bucket root, otherwise a prefix ending in "/".
        /// </summary>
        public string absolutePath { get; private set; } = "";

        public StudioAwsFileRow rowPrefab;
        public RectTransform localContainer;
        public RectTransform cloudContainer;
        public InputField pathField;

        List<StudioAwsFileRow> localObjects = new List<StudioAwsFileRow>();
        List<StudioAwsFileRow> cloudObjects = new List<StudioAwsFileRow>();

        /// <summary>
        /// Every key last returned by the service, across all folders. Only RefreshCloud replaces
        /// it.
        /// </summary>
        List<string> cloudFiles = new List<string>();

        private void Awake()
        {
            I = this;
        }

        public void Start()
        {
            base.Start();
            // Calls the base hide directly so the panel starts hidden without the spin animation.
            base.HidePanel();
        }

        public void HidePanel()
        {
            // Shrinks to zero while spinning three full turns over half a second. The coroutine
            // waits slightly longer, then restores scale and rotation before the real hide, so the
            // next show starts from a clean transform.
            iTween.ScaleTo(gameObject, Vector3.zero, 0.5f);
            iTween.RotateBy(gameObject, Vector3.forward * 360 * 3, 0.5f);
            StartCoroutine(HidePanelEnum());
        }

        IEnumerator HidePanelEnum()
        {
            yield return new WaitForSeconds(0.6f);
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;
            base.HidePanel();
        }

        public void ShowPanel()
        {
            // Starts from zero scale; ShowPanelEnum restores full scale after one frame.
            transform.localScale = Vector3.zero;
            transform.rotation = Quaternion.identity;
            base.ShowPanel();
            StartCoroutine(ShowPanelEnum());
        }

        IEnumerator ShowPanelEnum()
        {
            yield return null;
            transform.localScale = Vector3.one;
        }


        /// <summary>
        /// Normalizes the folder so "models" and "models/" both become "models/". It then rebuilds
        /// the cloud rows from the cached keys without fetching.
        /// </summary>
        public void SetPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                absolutePath = "";
            }
            else
            {
                absolutePath = path;
                if (!absolutePath.EndsWith("/"))
                {
                    absolutePath = absolutePath + "/";
                }
            }
            RefreshCloudVisibility();
            // The field receives the path as passed rather than the normalized form, and it is
            // written only when its text differs.
            if (pathField.text != path)
            {
                pathField.text = path;
            }
        }

        public void CreateFolder()
        {
            // Skips the request when the current folder's marker key is already listed.
            // CreateFolder strips and re-adds the trailing slash, so the key it writes equals
            // absolutePath. A successful creation triggers a refetch.
            foreach (string c in cloudFiles)
            {
                if (c == absolutePath)
                {
                    return;
                }
            }
            Service.CreateFolder(absolutePath, (result) =>
            {
                if (result)
                {
                    RefreshCloud();
                }
            });
        }


        public void GoToTraining()
        {
            // Opens the training notebook page in the system browser.
            Application.OpenURL("https://training-notebooks.example/tree/notebooks");
        }

        public void OpenBucket()
        {
            Service.OpenS3InBrowser();
        }

        /// <summary>
        /// Rebuilds the cloud rows from cloudFiles alone, with no network call. Any exception is
        /// logged, and the rows created before it remain.
        /// </summary>
        public void RefreshCloudVisibility()
        {
            try
            {
                Debug.Log("Refreshing cloud visibility " + absolutePath);
                ClearObjectsList(cloudObjects);
                if (!string.IsNullOrEmpty(absolutePath))
                {
                    // go back
                    string path = CrossPlatform.ParentFolderWithFix(absolutePath.Substring(0, absolutePath.Length - 1));
                    // Parent of the current folder, computed from absolutePath without its
                    // trailing slash. A slash is added back unless the parent is the root, which
                    // matches SetPath's form.
                    if (!string.IsNullOrEmpty(path)) path += "/";
                    StudioAwsFileRow backRow = Instantiate<StudioAwsFileRow>(rowPrefab);
                    backRow.Init(CloneExportOptions.filename, path, "..", true, true, Service, this);
                    backRow.transform.SetParent(cloudContainer);
                    backRow.gameObject.SetActive(true);
                    cloudObjects.Add(backRow);
                }
                foreach (string c in cloudFiles)
                {
                    Debug.Log(string.Format("{0} {1}", c, c.StartsWith(absolutePath)));
                    bool add = false;
                    // Keeps direct children of absolutePath. The key must start with absolutePath
                    // and must not be the folder's own marker. Its CrossPlatform.Filename, with
                    // any trailing slash removed, must also equal the rest of the key after the
                    // prefix. With absolutePath "a/", the key "a/x.mlcsv" leaves "x.mlcsv" and
                    // passes.
                    if (c.StartsWith(absolutePath))
                    {
                        string file = c;
                        if (c.EndsWith("/"))
                        {
                            file = c.Substring(0, c.Length - 1);
                        }
                        Debug.Log(file + " | " + CrossPlatform.Filename(file));
                        if (c == absolutePath)
                        {
                            add = false;
                        }
                        else
                        {
                            if (CrossPlatform.Filename(file) == file.Substring(absolutePath.Length))
                            {
                                add = true;
                            }
                        }
                    }
                    Debug.Log(add);
                    if (add)
                    {
                        StudioAwsFileRow go = Instantiate<StudioAwsFileRow>(rowPrefab);
                        go.Init(CloneExportOptions.filename, c, true, true, Service, this);
                        go.transform.SetParent(cloudContainer);
                        go.gameObject.SetActive(true);
                        cloudObjects.Add(go);
                    }
                }
                Debug.Log("New cloud visibility contains : " + cloudObjects.Count);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + "\n" + e.StackTrace);
            }
        }

        bool refreshingCloud = false;

        /// <summary>
        /// Fetches the whole key list. The flag drops overlapping calls and is cleared only in the
        /// callback. The service invokes that callback on failure too, with an empty list, so a
        /// failed fetch empties the cloud view.
        /// </summary>
        public void RefreshCloud()
        {
            if (refreshingCloud)
            {
                return;
            }
            refreshingCloud = true;
            Service.GetObjects((result) =>
            {
                cloudFiles.Clear();
                ClearObjectsList(cloudObjects);
                cloudFiles.AddRange(result);
                RefreshCloudVisibility();
                // Rechecks every local row against the new keys. A match needs a "/" before the
                // hash name, so keys at the bucket root do not count.
                foreach (StudioAwsFileRow r in localObjects)
                {
                    string hash = Service.GetFileHash(r.path);
                    r.LivesInCloud = cloudFiles.Any(x => x.EndsWith("/" + hash));
                }
                refreshingCloud = false;
            });
        }

        bool refreshingLocal = false;
        /// <summary>
        /// Scans the export folder recursively for .mlcsv files and hashes each one. Upload status
        /// comes from the cached cloudFiles, so it is current only after RefreshCloud has run.
        /// </summary>
        public void RefreshLocal()
        {
            if (refreshingLocal)
            {
                return;
            }
            refreshingLocal = true;
            try
            {
                string[] files = Directory.GetFiles(CloneExportOptions.filename, "*.mlcsv", SearchOption.AllDirectories);

                ClearObjectsList(localObjects);
                foreach (string path in files)
                {
                    StudioAwsFileRow go = Instantiate<StudioAwsFileRow>(rowPrefab);
                    string hash = Service.GetFileHash(path);
                    bool livesInCloud = cloudFiles.Any(x => x.EndsWith("/" + hash));
                    go.Init(CloneExportOptions.filename, path, false, livesInCloud, Service, this);
                    go.transform.SetParent(localContainer);
                    go.gameObject.SetActive(true);
                    localObjects.Add(go);
                }
            }
            finally
            {
                // Runs even when the folder scan throws, so a later call is not blocked; the
                // exception still propagates.
                refreshingLocal = false;
            }
        }

        void ClearObjectsList(List<StudioAwsFileRow> objs)
        {
            foreach (StudioAwsFileRow r in objs)
            {
                // Destroy takes effect at the end of the frame, while the list is emptied at once
                // so new rows can be added immediately.
                Destroy(r.gameObject);
            }
            objs.Clear();
        }

        public void ListNotebooks()
        {
            Service.ListNotebooks();
        }
    }
}
