/*
 * Each instance is one row of an explorer tree over a recordings folder on disk: a project root,
 * scene and other folders, and .srec or .fbx files. Rows register in the static rows list once
 * started, link to a parent row and its children list, and keep fullpath in step with the disk as
 * they are renamed, moved or deleted. Selection lives in the shared selectedFile and
 * selectedDirectory references plus the static multiSelection list, and Update recolours each row
 * from them every frame. Pointer, drag and drop handlers turn clicks into selection, playback
 * loading, folder toggling and file moves, while ExplorerPanel owns creation and sorting. Init
 * must run before Start, or the row keeps its template role and hides itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NorreNix;
using Studio.Scripts.Definitions;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
using Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Studio.Extensions;

namespace Jalvorix.Smartsuit.Studio
{
    public class ExplorerRow : MonoBehaviour, IPointerClickHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IBeginDragHandler, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IHaveRecMeta, IHaveFilePath, IHaveSerializedProperty
    {
        /// <summary>
        /// Registry of every started, non-template row, in registration order; VisibleIndexOf,
        /// GetRow, LateUpdate and the shift range use it, and OnDestroy removes entries.
        /// </summary>
        public static List<ExplorerRow> rows = new List<ExplorerRow>();
        public static ExplorerRow lastRecorded = null;
        /// <summary>
        /// Lets Update run once more after a row first reports being off screen, so its indicators
        /// and colours are set before later off-screen frames are skipped.
        /// </summary>
        private bool _updateOnce = true;
        /// <summary>
        /// True only for the template object; Init clears it, and Start uses it to keep the
        /// template hidden and out of the rows list.
        /// </summary>
        private bool isPrefab = true;
        private IVisibleOnScreenProvider visibleOnScreen;
        private GameObject _gameObject;
        public StringReference selectedFile;
        public StringReference selectedDirectory;
        public SolutionReference currentSolution;
        public ProjectFileReference currentProjectFile;
        public TMP_FontAsset normalFont;
        public TMP_FontAsset boldFont;
        public ExplorerRow parent;
        public int inStep = 5;
        public float projectExtraOffset = -17;
        public string path;
        public string fullpath;
        private bool hovering;
        public int level;
        public List<ExplorerRow> children = new List<ExplorerRow>();
        public bool isFolder;
        public bool isTemp;
        public RectTransform spacer;
        public TextMeshProUGUI pathTxt;
        public Text infoTxt;
        public Image highlighter;
        public Image openFolderButton;
        private bool _isOpen;
        public GameObject recIndicator;
        public Sprite onFolderSprite;
        public Sprite offFolderSprite;
        public InputField renameField;
        public Image playbackIndicator;
        public RectTransform expandContainer;
        private RectTransform myRectTrans;

        public GameObject folderIndicator;
        public GameObject fileIndicator;
        public GameObject exportIndicator;
        public GameObject fbxIndicator;
        public GameObject sceneIndicator;
        public GameObject projectIndicator;

        public GameObject sameNameErrorPanel;
        public Text sameNameErrorMessage;
        public Outline sameNameErrorOutline;

        public Color colorSelected;
        public Color colorLastRecorded;
        public Color colorDroppable;
        public Color colorNormal;
        public Color colorRightClick;

        public GameObject folderIndicatorsContainer;
        public GameObject fileIndicatorsContainer;
        public GameObject openFolderIndicatorContainer;

        [SerializeField]
        private RecordingInfoDataSource _recordingInfoSource;
        [SerializeField]
        private StudioEvent _recordingDeletedEvent;
        [SerializeField]
        private StudioEventString _recordingDeletedPathEvent;
        /// <summary>
        /// Each read queues a fresh load of the "&lt;fullpath&gt;.meta" sidecar on the thread pool
        /// and returns its task, so the caller's thread does not block on disk reads.
        /// </summary>
        public Task<RecMetaFile> MetaFile //this is to prevent freezing
        {
            get
            {
                TaskCompletionSource<RecMetaFile> tcs = new TaskCompletionSource<RecMetaFile>();
                ThreadPool.QueueUserWorkItem((arg) =>
                {
                    tcs.SetResult(StoreWarehouse.Get<StoreRecMetaFile>().Load(fullpath + ".meta"));
                });
                return tcs.Task;
            }
        }

        public string IoPath => fullpath;




        public delegate void ExplorerRowEvent(ExplorerRow row);

        public static event ExplorerRowEvent OnDelete;

        #region Properties
        /// <summary>
        /// Strips the solution's recordings path by length, so fullpath must begin with it;
        /// recordingsPath "C:/Rec" and fullpath "C:/Rec/Scene1" give "/Scene1", the form kept in
        /// openHierarchy.
        /// </summary>
        public string RelativePath => fullpath.Substring(currentSolution.Value.recordingsPath.Length);
        public bool IsFile
        {
            get { return !isFolder; }
            set { isFolder = !value; }
        }

        /// <summary>
        /// A folder counts as the export folder only when its full path equals the one
        /// SolutionUtils builds for the current solution and project file.
        /// </summary>
        public bool IsExport => isFolder && fullpath == SolutionUtils.FullExportFolder(currentSolution.Value, currentProjectFile.Value);

        /// <summary>
        /// Everything from the last dot to the end, dot included: "walk.fbx" gives ".fbx". If path
        /// has no dot, LastIndexOf returns -1 and Substring throws, so Reset only reads it for file
        /// rows.
        /// </summary>
        public string Extension => path.Substring(path.LastIndexOf("."), path.Length - path.LastIndexOf("."));

        /// <summary>
        /// A scene is a folder that sits directly inside the recordings path; the project row
        /// itself is not one because its parent is one level higher.
        /// </summary>
        public bool IsScene => isFolder && currentSolution.Value.recordingsPath == CrossPlatform.ParentFolder(fullpath);

        public bool IsProject => fullpath == currentSolution.Value.recordingsPath;

        public bool IsCurrentlyPlaying => RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath == fullpath;

        public bool IsOpen
        {
            // The project row always reads as open, whatever _isOpen holds, so its children are
            // never hidden by UpdateVisibility.
            get { return _isOpen || IsProject; }
            set
            {
                _isOpen = value;
            }
        }


        /// <summary>
        /// Pairs a value with the Time.time it was read at, letting a property serve one read per
        /// frame.
        /// </summary>
        private struct TimeCachedFloat
        {
            public float time;
            public float value;
        }

        private TimeCachedFloat expandedWidthCached = new TimeCachedFloat { time = -1, value = -1 };
        /// <summary>
        /// LateUpdate on every row reads every active row's width, so caching by Time.time keeps
        /// this to one rect lookup per row per frame instead of one per reader.
        /// </summary>
        public float ExpandedWidth // this is used to expand the mask range when selecting the items, so that the horizontal scroller has effect during play mode
        {
            get
            {
                if (Time.time != expandedWidthCached.time)
                {
                    expandedWidthCached = new TimeCachedFloat
                    {
                        time = Time.time,
                        value = expandContainer.rect.width
                    };
                }

                return expandedWidthCached.value;
            }
        }



        #endregion
        #region Dragging

        public float startMoveThresshold = 5f;
        public float doubleClickThresshold = .3f;
        private float lastTimeClicked = -100;
        /// <summary>
        /// Counts active rows that come before row in the rows list; if row is not registered, the
        /// loop never breaks and the result is the total number of active rows.
        /// </summary>
        public static int VisibleIndexOf(ExplorerRow row)
        {
            int a = 0;

            foreach (var r in rows)
            {
                if (r == row) break;
                if (r.gameObject.activeSelf) a++;
            }

            return a;
        }

        public static int TotalVisible()
        {
            return rows.Count(r => r.gameObject.activeSelf);
        }

        public static ExplorerRow GetRow(string fullName)
        {
            return rows.FirstOrDefault(row => row.fullpath == fullName);
        }

        /// <summary>
        /// Must be called right after instantiation, before Start runs; it turns the object from
        /// template into a live row and appends it to the parent's children, so the tree links are
        /// set from the child's side.
        /// </summary>
        public void Init(ExplorerRow parent, string path, int lvl, string fullPath)
        {
            isPrefab = false;
            children.Clear();
            this.parent = parent;
            this.path = path;
            level = lvl;
            fullpath = fullPath;
            if (parent)
                parent.children.Add(this);
        }

        public void ApplySearch(string value)
        {

            // Case-insensitive substring match on the row's own name, not its full path; a match
            // shows the row flat via Reset(true), a miss hides it regardless of folder state.
            if (path.ToLowerInvariant().Contains(value.ToLowerInvariant()))
            {
                Reset(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        #endregion
        // Use this for initialization
        void Awake()
        {
            _gameObject = gameObject;
        }

        /// <summary>
        /// The template stops here and stays inactive; live rows get their look and visibility from
        /// Reset before joining the shared registry.
        /// </summary>
        void Start()
        {
            visibleOnScreen = GetComponent<IVisibleOnScreenProvider>();
            if (visibleOnScreen == null)
            {
                Debug.LogWarning("Visible on screen will not be optimized because no script was found");
            }

            if (isPrefab)
            {
                _gameObject.SetActive(false);
                return;
            }

            Reset();
            rows.Add(this);
            myRectTrans = gameObject.GetComponentPerformance<RectTransform>();
        }

        public void Reset(bool searchMode = false)
        {
            // Indent per depth: a level 3 row with inStep 5 gets (3 - 1) * 5 = 10; the project row
            // gets projectExtraOffset instead, and search mode flattens everything to 0.
            float offs = searchMode ? 0 : IsProject ? projectExtraOffset : (level - 1) * inStep; // spacer width
            spacer.sizeDelta = new Vector2(searchMode ? 0 : offs, spacer.sizeDelta.y);
            pathTxt.text = path.Replace(".srec", "");
            // In search mode the row is forced active; otherwise it follows its ancestors' open
            // state.
            if (searchMode)
            {
                _gameObject.SetActive(true);
            }
            else
            {
                UpdateVisibility();
            }

            infoTxt.text = parent == null ? "project" : (IsFile ? "imagine" : "folder");
            // The expand toggle only appears for folders with children outside search, and never
            // on the project row, which is always open.
            openFolderButton.gameObject.SetActive(!searchMode && isFolder && children.Count > 0 && !IsProject);
            openFolderButton.sprite = IsOpen ? onFolderSprite : offFolderSprite;

            // Only one of the folder, export and scene icons can be on for a folder, since each
            // case excludes the others; the project row shows none of them.
            folderIndicator.SetActive(isFolder && !IsScene && !IsProject && !IsExport);
            exportIndicator.SetActive(isFolder && !IsScene && !IsProject && IsExport);
            fileIndicator.SetActive(false);
            fbxIndicator.SetActive(IsFile && Extension == ".fbx");
            sceneIndicator.SetActive(IsScene);
            projectIndicator.SetActive(false);


            folderIndicatorsContainer.SetActive(isFolder);
            fileIndicatorsContainer.SetActive(IsFile);
            openFolderIndicatorContainer.SetActive(isFolder);

            pathTxt.font = IsProject ? boldFont : normalFont;
        }

        /// <summary>
        /// Unregisters the row and unlinks it from its parent, so DestroyPathDown and Escape on a
        /// temp row leave no stale entries in the tree or the registry.
        /// </summary>
        void OnDestroy()
        {
            rows.Remove(this);

            if (parent)
                parent.children.Remove(this);
        }

        /// <summary>
        /// Walks up the parent chain; the row is active only if every ancestor is open, so closing
        /// a folder hides all rows beneath it, however deep.
        /// </summary>
        public void UpdateVisibility()
        {
            bool hasFolderOpened = true;
            ExplorerRow p = parent;
            while (p)
            {
                if (!p.IsOpen)
                {
                    hasFolderOpened = false;
                    break;
                }

                p = p.parent;
            }

            _gameObject.SetActive(hasFolderOpened);
        }

        /// <summary>
        /// Clears any search first, because search mode ignores folder state and the refresh below
        /// would conflict with it.
        /// </summary>
        public void ToggleOpenFolder()
        {
            ExplorerPanel.I.ClearSearch();
            IsOpen = !IsOpen;
            openFolderButton.sprite = IsOpen ? onFolderSprite : offFolderSprite;

            //refresh pos of all elements
            foreach (var row in rows)
                row.UpdateVisibility();

            //Store information about the Solution
            if (IsOpen)
                currentProjectFile.Value.openHierarchy.Add(RelativePath);
            else
                currentProjectFile.Value.openHierarchy.Remove(RelativePath);

            StoreWarehouse.Get<StoreSolutionProject>().Store(currentSolution.Value, currentProjectFile.Value);
        }

        public void SelectFolder()
        {
            if (isFolder)
                return;
        }

        /// <summary>
        /// Escape on a temp row, which is a new folder or file still waiting for its name, discards
        /// it before it exists on disk.
        /// </summary>
        void Update()
        {
            if (isTemp && Input.GetKeyDown(KeyCode.Escape))
            {
                Debug.Log("Escaped!");
                Destroy(gameObject);
                return;
            }

            // Once the row is off screen, one pass still runs and clears _updateOnce; after that,
            // off-screen frames return early until the row is visible again.
            if (visibleOnScreen != null)
            {
                if (visibleOnScreen.IsVisibleOnScreen == false && !_updateOnce)
                {
                    return;
                }

                if (visibleOnScreen.IsVisibleOnScreen == false)
                {
                    _updateOnce = false;
                }
            }

            recIndicator.gameObject.SetActive(isTemp && IsFile);
            playbackIndicator.gameObject.SetActive(RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath == fullpath);

            //This is here in case we reset it. It will update the solution to recording name
            pathTxt.text = isFolder ? path : path.Replace(".srec", "");

            // Highlight priority runs from the right-click target or multi-selection while the
            // menu is open, then the single selection or any multi-selected row, then a possible
            // drop target under the dragged row, then normal.
            if (RightClickExplorerOptions.I.row == this || (RightClickExplorerOptions.I.isOpen && multiSelection.Contains(this)))
                highlighter.color = colorRightClick;
            else if ((selectedDirectory.Value == fullpath && multiSelection.Count == 0) || selectedFile.Value == fullpath)
                highlighter.color = colorSelected;
            else if (multiSelection.Contains(this))
                highlighter.color = colorSelected;
            else if (dragged && dragged != this && hovering && !ExplorerPanel.I.Searching)
                highlighter.color = colorDroppable;
            else
                highlighter.color = colorNormal;


            if (lastRecorded == this)
                pathTxt.color = colorLastRecorded;
            else
                pathTxt.color = Color.white;
        }

        /// <summary>
        /// After this row's fullpath changes, every descendant rebuilds its fullpath from its own
        /// name, and the panel re-sorts.
        /// </summary>
        public void UpdatePath()
        {
            foreach (ExplorerRow child in children)
                child.UpdatePathDown(fullpath);

            ExplorerPanel.I.SortExplorer();
        }

        /// <summary>
        /// Swaps the label for an input field holding the name without ".srec" and focuses it;
        /// FinishRename or CloseSameNameError reverses the swap.
        /// </summary>
        public void Rename()
        {
            sameNameErrorOutline.enabled = false;
            sameNameErrorPanel.SetActive(false);
            renameField.gameObject.SetActive(true);
            renameField.text = path.Replace(".srec", "");
            pathTxt.gameObject.SetActive(false);
            EventSystem.current.SetSelectedGameObject(renameField.gameObject, null);
        }

        public void CloseSameNameError()
        {
            sameNameErrorPanel.SetActive(false);
            sameNameErrorOutline.enabled = false;
            renameField.text = path.Replace(".srec", "");
            renameField.gameObject.SetActive(false);
            pathTxt.gameObject.SetActive(true);
        }
        /// <summary>
        /// Commits the rename field: it cancels on an empty or unchanged name, then for an existing
        /// item rejects a name already taken on disk, and a temp item instead gets a unique name.
        /// It then creates the folder, or moves the folder or file on disk, and updates the
        /// selection and the paths below.
        /// </summary>
        public void FinishRename()
        {
            Debug.Log("Finishing rename");
            renameField.text = renameField.text.Trim();

            //this is enough to cancel the operation
            if ((renameField.text == path.Replace(".srec", "") && !isTemp) || String.IsNullOrEmpty(renameField.text))
            {
                sameNameErrorPanel.SetActive(false);
                sameNameErrorOutline.enabled = false;

                if (isTemp)
                {
                    Destroy(_gameObject);
                    return;
                }

                renameField.gameObject.SetActive(false);
                pathTxt.gameObject.SetActive(true);
                return;
            }

            string parentpath = CrossPlatform.ParentFolder(fullpath);
            string fileExt = isFolder ? ".srec" : Extension;
            // If an .fbx is typed with its extension, the extension is stripped so it isn't
            // doubled: "walk.fbx" gives newName "walk", later saved as "walk.fbx".
            string newName = fileExt == ".fbx" && renameField.text.EndsWith(".fbx") ? renameField.text.Substring(0, renameField.text.Length - fileExt.Length) : renameField.text;

            // Existing items show the same-name error and keep the field focused so the user can
            // retype; temp items skip this check and rely on MakeUniqueName below instead.
            if (!isTemp)
            {
                if ((isFolder && Directory.Exists(CrossPlatform.Path(parentpath, renameField.text))) ||
                    (!isFolder && File.Exists(CrossPlatform.Path(parentpath, newName + fileExt))))
                {
                    sameNameErrorPanel.SetActive(true);
                    sameNameErrorMessage.text = isFolder ? "Folder already exists. Please give a different name." : "File already exists. Please give a different name.";
                    sameNameErrorOutline.enabled = true;
                    EventSystem.current.SetSelectedGameObject(renameField.gameObject, null);
                    return;
                }

                sameNameErrorPanel.SetActive(false);
                sameNameErrorOutline.enabled = false;
            }

            // For files, every occurrence of the extension is removed from the unique file name,
            // so uniqueName holds only the base name, which gets the extension added back below.
            string uniqueName = isFolder ? CrossPlatform.MakeUniqueName(renameField.text, parentpath) :
                CrossPlatform.MakeUniqueFileName(newName, fileExt, parentpath).Replace(fileExt, "");

            Debug.Log("Finishing rename");

            if (isFolder)
            {
                if (isTemp)
                {
                    Debug.Log("Will create new folder");
                    path = uniqueName;
                    fullpath = CrossPlatform.Path(parentpath, path);
                    new DirectoryInfo(fullpath).Create();
                    isTemp = false;
                }
                else // rename folder
                {
                    // Read before path and fullpath change, since IsProject compares fullpath with
                    // the recordings path.
                    bool isMainFolder = IsProject;
                    DirectoryInfo oldFolder = new DirectoryInfo(fullpath);
                    path = uniqueName;
                    fullpath = CrossPlatform.Path(parentpath, path);
                    oldFolder.MoveTo(fullpath);

                    // Renaming the project root also renames the solution and its project, since
                    // their paths point at this folder.
                    if (isMainFolder)
                        RenameSolution(fullpath);
                }

                //AUTOSELECT THE RENAMED FOLDER
                selectedFile.Value = "";
                selectedDirectory.Value = fullpath;
                UpdatePath(); // update the path in this folder and all children/subfolders
            }
            else
            {
                string oldPath = fullpath;
                FileInfo oldFile = new FileInfo(fullpath);
                if (Extension == ".fbx")
                {
                    path = uniqueName + ".fbx";
                }
                else
                {
                    path = uniqueName + ".srec";
                }
                fullpath = CrossPlatform.Path(parentpath, path);
                oldFile.MoveTo(fullpath);

                // The .meta and .MP4 sidecars follow the recording to its new name; any sidecar
                // already at the target is deleted first, because File.Move fails when the
                // destination exists.
                if (File.Exists(oldPath + ".meta"))
                {
                    if (File.Exists(fullpath + ".meta"))
                    {
                        File.Delete(fullpath + ".meta");
                    }

                    File.Move(oldPath + ".meta", fullpath + ".meta");
                }

                // A loaded recording keeps its path, so it must be redirected to the new file name
                // here.
                if (RawPlayback.currentRecording != null)
                {
                    if (RawPlayback.currentRecording.fullpath == oldPath)
                    {
                        RawPlayback.currentRecording.fullpath = fullpath;
                    }
                }

                if (File.Exists(oldPath + ".MP4"))
                {
                    if (File.Exists(fullpath + ".MP4"))
                    {
                        File.Delete(fullpath + ".MP4");
                    }

                    File.Move(oldPath + ".MP4", fullpath + ".MP4");
                }

                selectedFile.Value = fullpath;
                selectedDirectory.Value = parentpath;

            }

            ExplorerPanel.I.SortExplorer();
            renameField.gameObject.SetActive(false);
            pathTxt.gameObject.SetActive(true);
        }

        /// <summary>
        /// Takes the project name from the folder's last path part, points the solution at the new
        /// folder, and saves both the solution list and this project.
        /// </summary>
        public void RenameSolution(string fullpath)
        {
            currentProjectFile.Value.projectName = CrossPlatform.Filename(fullpath);
            currentSolution.Value.path = fullpath;

            StoreWarehouse.Get<StoreSolution>().Store();
            StoreWarehouse.Get<StoreSolutionProject>().Store(currentSolution.Value, currentProjectFile.Value);
            // store project name change
        }



        /// <summary>
        /// Asks for confirmation first; the work runs only in DeleteAccepted, on accept. The
        /// project row cannot be deleted this way.
        /// </summary>
        public void Delete()
        {
            if (IsProject)
            {
                Debug.LogWarning("Cannot delete the project folder");
                return;
            }

            void DeleteAccepted()
            {
                // With a multi-selection only the top-most selected rows are deleted, since
                // deleting a folder already removes everything beneath it; a project row among
                // them is skipped.
                if (multiSelection.Count > 0)
                {
                    List<ExplorerRow> roots = GetRoots(multiSelection);

                    foreach (var pos in roots)
                    {
                        if (pos.IsProject)
                            continue;

                        pos.DoDelete();
                        pos.DestroyPathDown();
                    }
                }
                else
                {
                    DoDelete();
                    DestroyPathDown();
                }
                _recordingDeletedEvent?.Raise();
                // The path event carries this row's fullpath, even when several rows were deleted.
                _recordingDeletedPathEvent?.Raise(fullpath);

                OnDelete?.Invoke(this);
            }

            // The prompt is placed over the rect of the row's third ancestor transform, at this
            // row's height.
            Prompt.Show(multiSelection.Count > 1 ? "Are you sure you want to delete these files?" : "Are you sure you want to delete this file?", "Delete", "Cancel", new Prompt.PromptPlacement
            {
                fillRectWidth = true,
                rect = transform.parent.parent.parent.GetComponentPerformance<RectTransform>().rect,
                pivot = new Vector2(0, 0),
                position = new Vector3(transform.parent.parent.parent.GetComponentPerformance<RectTransform>().position.x, transform.position.y, 0)
            }).OnAcceptCallback(DeleteAccepted);


        }

        /// <summary>
        /// Keeps only rows that have no other listed row as an ancestor. Both separators are
        /// checked so that "/a/b" is dropped when "/a" is listed, while "/ab" is kept, since it
        /// doesn't start with "/a/" or "/a\\".
        /// </summary>
        public List<ExplorerRow> GetRoots(List<ExplorerRow> rows)
        {
            List<ExplorerRow> roots = new List<ExplorerRow>(rows);

            foreach (var row in rows)
            {
                foreach (var t in rows)
                {
                    if (row != t)
                    {
                        if (row.fullpath.StartsWith(t.fullpath + "/") || row.fullpath.StartsWith(t.fullpath + "\\"))
                        {
                            roots.Remove(row);
                        }
                    }
                }
            }

            return roots;
        }

        /// <summary>
        /// Deletes this row's folder or file on disk but leaves the row objects alone; callers pair
        /// it with DestroyPathDown.
        /// </summary>
        public void DoDelete()
        {
            // Playback is unloaded first if the loaded recording is this file or any file beneath
            // this folder, so it doesn't keep pointing at a deleted file.
            if (RawPlayback.currentRecording != null)
            {
                List<ExplorerRow> files = new List<ExplorerRow>();
                FindFilesDown(this, files);

                ExplorerRow playBackRow = ExplorerRow.GetRow(RawPlayback.currentRecording.fullpath);

                if (playBackRow && files.Contains(playBackRow))
                    RawPlayback.UnloadPlayback();
            }
            if (isFolder)
            {
                CrossPlatform.DeleteFolder(fullpath);
                // After a folder is deleted, its parent becomes the selected directory.
                selectedDirectory.Value = parent.fullpath;
            }
            else
            {
                CrossPlatform.DeleteFile(fullpath);
                if (File.Exists(fullpath + ".meta"))
                {
                    CrossPlatform.DeleteFile(fullpath + ".meta");
                }
                if (File.Exists(fullpath + ".MP4"))
                {
                    CrossPlatform.DeleteFile(fullpath + ".MP4");
                }
            }
        }

        /// <summary>
        /// Deletes the deepest rows first, then the row itself, by depth-first recursion.
        /// </summary>
        public void DeleteBottomUp(ExplorerRow row)
        {
            foreach (var child in row.children)
                DeleteBottomUp(child);


            row.DoDelete();
        }

        /// <summary>
        /// A new folder goes into this folder, or into the parent folder of a file row; that folder
        /// is opened so the temp row shows, and the rename field starts at once. FinishRename then
        /// creates the directory, and Escape discards it.
        /// </summary>
        public void NewFolder()
        {
            if (ExplorerPanel.I.Searching)
                ExplorerPanel.I.ClearSearch();

            ExplorerRow parentRow = isFolder ? this : parent;
            parentRow.IsOpen = true;
            ExplorerRow row = ExplorerPanel.I.CreateTempFolder(parentRow);
            ExplorerPanel.I.SortRows();
            row.Rename();
        }

        /// <summary>
        /// Opens the parent folder when there is one, so file rows and folders both show their
        /// containing folder; only the project root opens itself.
        /// </summary>
        public void ShowInExplorer() //just the folder - highlighting the selected file is not supported
        {
            if (parent)
            {
                CrossPlatform.OpenInExplorer(parent.fullpath);
            }
            else
            {
                CrossPlatform.OpenInExplorer(fullpath);
            }
        }

        /// <summary>
        /// Loading the recording that is already playing first unloads it, so it reloads from disk.
        /// </summary>
        public void LoadRecording(bool autoplay = false)
        {
            if (IsCurrentlyPlaying)
            {
                RawPlayback.UnloadPlayback();
            }
            if (IsFile)
            {

                // An .fbx cannot be played here, so its containing folder is opened instead; other
                // extensions do nothing.
                if (Extension == ".fbx")
                {
                    CrossPlatform.OpenInExplorer(CrossPlatform.ParentFolder(fullpath));
                }
                else if (Extension == ".srec") // show playback panel, and load file
                {
                    // Any previous playback is stopped and unloaded before the file is checked, so
                    // a failed check still leaves nothing loaded.
                    RawPlayback.StopS();

                    if (RawPlayback.currentMetaFile != null)
                    {
                        RawPlayback.UnloadPlayback();
                    }

                    if (File.Exists(fullpath))
                    {
                        var sanityCheck = StudioSerializer.SanityCheck(fullpath);

                        if (sanityCheck.status == StudioSerializer.SanityStatus.Corrupted)
                        {
                            NotificationManager.I.ShowNotification(new NotificationOptions("The recording can't be parsed."));
                            return;
                        }
                    }
                    else
                    {
                        NotificationManager.I.ShowNotification(new NotificationOptions("Can't access file."));
                        return;
                    }
                    // Playback only starts when autoplay was asked for (double click) and loading
                    // succeeded.
                    bool r = RawPlayback.LoadPlayback(RecInfo.Load(fullpath));
                    if (autoplay && r)
                    {
                        RawPlayback.PlayS();
                    }
                }
            }
        }

        public void UnloadRecording()
        {
            if (RawPlayback.currentRecording.fullpath == fullpath)
            {
                RawPlayback.UnloadPlayback();
            }
        }

        /// <summary>
        /// Gathers every file below the selected roots (or below this row when nothing is
        /// multi-selected) and hands the list to the export panel.
        /// </summary>
        public void Export()
        {
            if (multiSelection.Count > 0)
            {
                var roots = GetRoots(multiSelection);
                List<ExplorerRow> all = new List<ExplorerRow>();

                foreach (var row in roots)
                {
                    FindFilesDown(row, all);
                }

                ExportPanel.I.ShowPanel(all, 3);
            }
            else
            {
                List<ExplorerRow> files = new List<ExplorerRow>();
                FindFilesDown(this, files);
                ExportPanel.I.ShowPanel(files, 3);
            }
        }

        /// <summary>
        /// Depth-first and pre-order: the row itself is added if it is a file, then each child in
        /// children order.
        /// </summary>
        public void FindFilesDown(ExplorerRow parent, List<ExplorerRow> files)
        {
            if (parent.IsFile)
                files.Add(parent);

            foreach (var child in parent.children)
                FindFilesDown(child, files);
        }


        /// <summary>
        /// Children first, then this row; Destroy is deferred to the end of the frame, and each
        /// row's OnDestroy then unregisters it.
        /// </summary>
        public void DestroyPathDown()
        {
            foreach (var child in children)
                child.DestroyPathDown();

            Destroy(_gameObject);
        }

        /// <summary>
        /// Rebuilds fullpath as the parent's path plus this row's own name, recursively, after a
        /// folder above was renamed or moved.
        /// </summary>
        public void UpdatePathDown(string parentPath)
        {
            fullpath = CrossPlatform.Path(parentPath, path);

            foreach (var child in children)
                child.UpdatePathDown(fullpath);
        }

        /// <summary>
        /// Every visible row is widened to the widest active row, or to the scroller if that is
        /// wider, so all rows share one width and the horizontal scroller covers the longest name.
        /// </summary>
        void LateUpdate()
        {
            if (visibleOnScreen != null)
            {
                if (visibleOnScreen.IsVisibleOnScreen == false)
                {
                    return;
                }
            }

            float maxWidth = 0;
            foreach (var row in rows)
                if (row._gameObject.activeSelf)
                    maxWidth = Mathf.Max(maxWidth, row.ExpandedWidth);

            maxWidth = Mathf.Max(maxWidth, ExplorerPanel.I.scrollerRect.rect.width);

            myRectTrans.sizeDelta = new Vector2(maxWidth, myRectTrans.sizeDelta.y);
        }


        #region Drag and drop

        /// <summary>
        /// Visual copies that follow the pointer during a drag; each is a static snapshot, not a
        /// live row.
        /// </summary>
        private List<GameObject> clones = new List<GameObject>();
        public static List<ExplorerRow> multiSelection = new List<ExplorerRow>();
        /// <summary>
        /// The row where the drag began; other rows use it to show the droppable highlight and
        /// OnDrop uses it when nothing is multi-selected.
        /// </summary>
        public static ExplorerRow dragged = null;
        /// <summary>
        /// Makes one clone per multi-selected row, or of this row alone, under the panel. Each
        /// clone ignores raycasts so drops reach the real row beneath the pointer, sorts above
        /// everything else, and loses its ExplorerRow component so it acts only as a picture.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            Debug.Log("Begin drag!!");
            clones.ForEach(c =>
            {
                Destroy(c);
            });
            clones.Clear();
            if (multiSelection.Count > 0)
            {
                multiSelection.ForEach(r =>
                {
                    clones.Add(Instantiate(r._gameObject, ExplorerPanel.I.transform));
                });
            }
            else
            {
                clones.Add(Instantiate(_gameObject, ExplorerPanel.I.transform));
            }

            foreach (GameObject clone in clones)
            {
                clone.SetActive(true);
                clone.AddComponent<CanvasGroup>();
                clone.GetComponentPerformance<CanvasGroup>().interactable = false;
                clone.GetComponentPerformance<CanvasGroup>().blocksRaycasts = false;
                clone.AddComponent<Canvas>();
                clone.GetComponentPerformance<Canvas>().overrideSorting = true;
                clone.GetComponentPerformance<Canvas>().sortingOrder = 20000;
                dragged = this;
                Destroy(clone.GetComponentPerformance<ExplorerRow>());
            }


        }

        public void OnEndDrag(PointerEventData eventData)
        {
            clones.ForEach(c => Destroy(c));
            clones.Clear();
            dragged = null;
        }

        public void OnDrag(PointerEventData eventData)
        {
            var i = 0;
            foreach (var clone in clones)
            {
                // Clones stack 10 units apart below the pointer: the first at the pointer, the
                // second 10 below, and so on.
                clone.transform.position = Input.mousePosition + Vector3.up * -i * 10;
                i++;
            }
        }

        /// <summary>
        /// Moves the dragged rows into this folder, or into this file's folder, moving their files
        /// and sidecars on disk. Nothing happens during a search.
        /// </summary>
        public void OnDrop(PointerEventData eventData)
        {
            if (ExplorerPanel.I.Searching)
                return;

            List<ExplorerRow> pos = new List<ExplorerRow>(multiSelection);
            if (dragged && pos.Count == 0)
            {
                pos.Add(dragged);
            }

            List<ExplorerRow> removeThese = new List<ExplorerRow>();
            // Any row with an ancestor also in the list is dropped, since moving the ancestor
            // already carries it along; the walk ends when the parent becomes null.
            foreach (var pe in pos)
            {
                ExplorerRow p = pe;
                do
                {
                    p = p.parent;

                    if (pos.Contains(p))
                    {
                        removeThese.Add(pe); // remove children when parents already exist
                        break;
                    }
                } while (p);
            }

            foreach (var t in removeThese)
            {
                Debug.Log("Removing " + t.path);
                pos.Remove(t);
            }

            foreach (var child in pos)
            {
                ExplorerRow parent = this;

                if (!parent.isFolder)
                    parent = parent.parent;

                // An item already in the target folder is skipped. Items after it are still
                // moved.
                if (parent == child.parent)
                {
                    continue;
                }

                if (parent.isFolder)
                {

                    // The target must not be the moved folder or lie inside it; the walk up from
                    // the target checks this, and a hit stops the whole drop, including items not
                    // yet moved.
                    if (child.isFolder)
                    {
                        ExplorerRow p0 = parent;
                        bool allowed = true;

                        while (p0)
                        {
                            if (p0 == child)
                            {
                                allowed = false;
                                break;
                            }

                            p0 = p0.parent;
                        }

                        if (!allowed)
                        {
                            Debug.Log("Move is not allowed. Is part of the hierarchy");
                            return;
                        }

                        // if there is no reason to abort the action, move this child
                        // MOVE the gameobject folder itself

                        DirectoryInfo oldResult = new DirectoryInfo(child.fullpath);
                        // The folder gets a unique name inside the target, so an existing folder
                        // there is never merged with or overwritten.
                        child.path = CrossPlatform.MakeUniqueName(child.path, parent.fullpath);
                        child.fullpath = CrossPlatform.Path(parent.fullpath, child.path);
                        oldResult.MoveTo(child.fullpath);
                        Debug.Log(oldResult.FullName);
                        selectedFile.Value = "";
                        selectedDirectory.Value = child.fullpath;
                    }
                    else
                    {
                        string oldPath = child.fullpath;
                        FileInfo oldFile = new FileInfo(child.fullpath);
                        string extension = child.Extension;
                        // The base name without its extension is made unique inside the target and
                        // given its extension back.
                        child.path = CrossPlatform.MakeUniqueFileName(child.path.Substring(0, child.path.Length - extension.Length), extension, parent.fullpath);
                        child.fullpath = CrossPlatform.Path(parent.fullpath, child.path);
                        oldFile.MoveTo(child.fullpath);

                        // The playback path is redirected inside this check, so it follows the
                        // move only when the file had a .meta sidecar.
                        if (File.Exists(oldPath + ".meta"))
                        {
                            if (File.Exists(child.fullpath + ".meta"))
                            {
                                File.Delete(child.fullpath + ".meta");
                            }

                            File.Move(oldPath + ".meta", child.fullpath + ".meta");
                            
                            if (RawPlayback.currentRecording != null)
                            {
                                if (RawPlayback.currentRecording.fullpath == oldPath)
                                {
                                    RawPlayback.currentRecording.fullpath = child.fullpath;
                                }
                            }
                        }

                        if (File.Exists(oldPath + ".MP4"))
                        {
                            if (File.Exists(child.fullpath + ".MP4"))
                            {
                                File.Delete(child.fullpath + ".MP4");
                            }

                            File.Move(oldPath + ".MP4", child.fullpath + ".MP4");
                        }

                        selectedFile.Value = child.fullpath;
                        selectedDirectory.Value = parent.fullpath;
                    }

                    // The target opens so the moved item stays visible, then UpdatePath refreshes
                    // the moved row's descendants and re-sorts the panel.
                    parent.IsOpen = true;
                    child.UpdatePath();
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            hovering = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            hovering = true;
        }

        #endregion

        /// <summary>
        /// Builds the display order used by shift-select: the folder, then its direct files, then
        /// each subfolder, recursively in the same way.
        /// </summary>
        private static void SortedRows(ExplorerRow folder, List<ExplorerRow> result)
        {
            result.Add(folder);

            foreach (var file in folder.children)
            {
                if (file.IsFile)
                    result.Add(file);
            }

            foreach (var file in folder.children)
            {
                if (file.isFolder)
                    SortedRows(file, result);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only plain left clicks reach the selection logic; right clicks are handled in
            // OnPointerUp.
            if (eventData.button != PointerEventData.InputButton.Left || StudioInput.RightMouseButton() || StudioInput.RightMouseButtonUp() || StudioInput.RightMouseButtonDown())
            {
                return;
            }

            // Control-click toggles this row in the multi-selection; clicking the selected file
            // instead clears it. Whenever the multi-selection is not empty afterwards, the single
            // selected file, or failing that the selected directory, is pulled into it so the
            // earlier selection isn't lost.
            if (StudioInput.SpecialControl())
            {
                bool deselectedFile = selectedFile.Value == fullpath;
                if (deselectedFile)
                {
                    selectedFile.Value = "";
                    if (multiSelection.Contains(this))
                    {
                        multiSelection.Remove(this);
                    }
                }
                else if (multiSelection.Contains(this))
                {
                    multiSelection.Remove(this);
                }
                else
                {
                    multiSelection.Add(this);
                }

                if (multiSelection.Count > 0)
                {
                    if (!String.IsNullOrEmpty(selectedFile.Value))
                    {
                        var row = GetRow(selectedFile.Value);
                        if (!multiSelection.Contains(row))
                        {
                            multiSelection.Add(row);
                        }
                    }
                    else if (!deselectedFile && !String.IsNullOrEmpty(selectedDirectory.Value))
                    {
                        var row = GetRow(selectedDirectory.Value);
                        if (!multiSelection.Contains(row))
                        {
                            multiSelection.Add(row);
                        }
                    }
                }
            }
            else if (Input.GetButton("Shift") && selectedFile.Value != fullpath && selectedDirectory.Value != fullpath)
            {
                Debug.Log("Shifting...");
                bool start = false;
                multiSelection.Clear();
                bool startClear = true;
                string selected = string.IsNullOrEmpty(selectedFile.Value) ? selectedDirectory.Value : selectedFile.Value;

                //here is the losing order
                List<ExplorerRow> sorted = new List<ExplorerRow>();
                SortedRows(rows[0], sorted);

                foreach (var row in sorted)
                {
                    if (row.fullpath == selected || row.fullpath == fullpath)
                    {
                        Debug.Log("Started!! " + selectedFile.Value);
                        start = true;
                    }

                    Debug.Log("adding row..." + row.path + ":" + start);
                    if (start)
                    {
                        multiSelection.Add(row);
                    }

                    if (start)
                    {
                        if (row.fullpath == selected || row.fullpath == fullpath)
                        {
                            if (!startClear)
                            {
                                break;
                            }
                            else
                            {
                                startClear = false;
                            }
                        }
                    }
                }
            }
            else
            {
                // A plain click clears the multi-selection; two clicks within
                // doubleClickThresshold seconds of unscaled time play a file or toggle a folder.
                multiSelection.Clear();

                if (Time.unscaledTime - lastTimeClicked < doubleClickThresshold)
                {
                    if (IsFile)
                    {
                        LoadRecording(true);
                    }
                    else
                    {
                        ToggleOpenFolder();
                    }
                    // The click time is not refreshed on a double click, so a third click still
                    // measured from the first one can count as a double click again.
                    return;
                }

                lastTimeClicked = Time.unscaledTime;

                // Selecting a file also selects its parent folder as the directory, so new folders
                // and other actions that use the directory target that folder.
                if (isFolder)
                {
                    selectedDirectory.Value = fullpath;
                    selectedFile.Value = "";
                }
                else
                {
                    selectedDirectory.Value = parent.fullpath;
                    selectedFile.Value = fullpath;
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right || StudioInput.RightMouseButtonUp())
            {
                ProcessRightClick();
            }
        }

        /// <summary>
        /// Right-clicking outside the multi-selection drops it, so the menu applies to this row
        /// alone; otherwise the menu opens in the mode matching the selection or the row's kind.
        /// </summary>
        void ProcessRightClick()
        {
            if (!multiSelection.Contains(this))
            {
                multiSelection.Clear();
            }

            if (multiSelection.Count > 0)
            {
                RightClickExplorerOptions.I.Show(this, RightClickExplorerOptions.Mode.Multiselect);
            }
            else
            {
                if (IsFile)
                {
                    RightClickExplorerOptions.I.Show(this, RightClickExplorerOptions.Mode.Recording);
                }
                else if (IsProject)
                {
                    RightClickExplorerOptions.I.Show(this, RightClickExplorerOptions.Mode.RootDirectory);
                }
                else
                {
                    RightClickExplorerOptions.I.Show(this, RightClickExplorerOptions.Mode.Directory);
                }
            }
        }

        /// <summary>
        /// Any focus change ends a drag, so clones don't linger after switching windows mid-drag.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            OnEndDrag(null);
        }

        /// <summary>
        /// Writes a copy next to the file, named "&lt;name&gt;_duplicate" and made unique in that
        /// folder, then adds a row for it as a finished file, not a temp one, and re-sorts.
        /// </summary>
        public void DuplicateFirstSuit()
        {
            if (IsFile)
            {
                var parentFolder = CrossPlatform.ParentFolder(fullpath);
                var newFullPath = CrossPlatform.MakeUniqueFileName(CrossPlatform.Purename(fullpath) + "_duplicate", ".srec", parentFolder);
                var recInfo = RecInfo.Load(fullpath).DuplicateFirstSuit(CrossPlatform.Purename(newFullPath));

                var parentRow = ExplorerRow.GetRow(parentFolder);
                var cloneRow = ExplorerPanel.I.CreateTempFile(parentRow, newFullPath);
                cloneRow.isTemp = false;
                ExplorerPanel.I.SortRows();
            }
        }
        /// <summary>
        /// Each flag asks the recording info source for this path; a missing entry counts as false,
        /// and a count must be above zero.
        /// </summary>
        public bool RowHasVirtualProduction => (_recordingInfoSource.Find(fullpath, isFolder)?.Info.trackers ?? 0) > 0;
        public bool RowHasSuits => (_recordingInfoSource.Find(fullpath, isFolder)?.Info.suits ?? 0) > 0;
        public bool RowHasFaces => (_recordingInfoSource.Find(fullpath, isFolder)?.Info.faces ?? 0) > 0;
        public bool RowHasVideo => (_recordingInfoSource.Find(fullpath, isFolder)?.Info.HasVideo ?? false);
        public bool RowHasGloves => (_recordingInfoSource.Find(fullpath, isFolder)?.Info.gloves ?? 0) > 0;

        public object Property => this;



        public void SaveProperty() { }
    }
}
