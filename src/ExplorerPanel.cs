/*
 * Builds and maintains the file browser panel. Its ExplorerRow objects all sit flat under one
 * content transform and mirror the current solution's recordings folder, indented by level.
 * Selecting a solution rebuilds every row from disk, and starting or ending a recording adds or
 * settles a temporary row. Non-empty search text filters the rows; empty search text reopens the
 * selected row's ancestors and scrolls to it. Both sort methods detach every row, reattach it
 * depth-first, then reapply any active search. Each frame the panel slides in or out from the left
 * edge and resizes to sit above the timeline.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalvorix;
using NorreNix;
using Jalvorix.Smartsuit.Studio;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI;
using UnityEngine;
using UnityEngine.UI;

public class ExplorerPanel : StudioBehavior
{
    /// <summary>
    /// Written by DoSearch: set true when the search text is empty, false while a search is active.
    /// </summary>
    [Header("Write variables")]
    public BoolVariable fileSearching;

    [Header("Read variables")]
    public RecInfoReference activeRecording;
    public StringVariable selectedFile;
    public StringVariable selectedDirectory;
    public SolutionReference currentSolution;
    public ProjectFileReference currentProjectFile;

    [Header("Rest")]
    public RectTransform scrollerRect;
    public ScrollRect scroller;
    /// <summary>
    /// Set in Awake to the most recently awakened panel.
    /// </summary>
    public static ExplorerPanel I;

    public GameObject rowPrefab;
    public Transform content;
    /// <summary>
    /// The row created for an ongoing recording; OnEndRecording either removes it or makes it
    /// permanent.
    /// </summary>
    ExplorerRow tempRecRow;

    public InputField searchField;

    public float heightAddition;
    /// <summary>
    /// Distance from the top of the screen to the panel, captured in Start and reapplied by
    /// UpdatePosition.
    /// </summary>
    float posY;

    public ToggleButton browserLockBtn;
    bool showing = true;
    public float hideSpeed = 1f;
    public iTween.EaseType hideEaseType = iTween.EaseType.linear;
    /// <summary>
    /// When true, Update keeps the panel shown unless a project panel is active. Persisted through
    /// the browser_lock setting.
    /// </summary>
    bool lockSetting = true;

    /// <summary>
    /// Set when a file or folder is selected while a search is active, so that clearing the search
    /// later scrolls to that row.
    /// </summary>
    bool selectedRowChanged;

    /// <summary>
    /// is briwser visible
    /// </summary>
    public bool Showing { get => showing; }

    void Awake()
    {
        I = this;
    }

    private RectTransform _myRectTransform;
    void Start()
    {
        base.Start();

        _myRectTransform = this.GetComponentPerformance<RectTransform>();

        lockSetting = this.GetSetting<bool>(SolutionSettingsManager.Setting.browser_lock);

        // An unlocked browser starts hidden; a locked one stays in place.
        if (!lockSetting)
        {
            Hide();
        }
        // Must run before any slide so that the starting distance from the top is recorded.
        posY = Screen.height - transform.position.y;

        // Button state 0 means locked and 1 unlocked; ToggleLock uses the same mapping.
        browserLockBtn.SilentState = lockSetting ? 0 : 1;

        selectedFile.OnChange.AddListener(OnFileSelected);
        selectedDirectory.OnChange.AddListener(OnDirectorySelected);
    }


    private void OnDestroy() 
    {
        base.OnDestroy();

        selectedFile.OnChange.RemoveListener(OnFileSelected);
        selectedDirectory.OnChange.RemoveListener(OnDirectorySelected);
    }

    protected override void OnSettingChange(SolutionSettingsManager.Setting setting, object value)
    {
        if (setting == SolutionSettingsManager.Setting.browser_lock)
        {
            lockSetting = this.GetSetting<bool>(SolutionSettingsManager.Setting.browser_lock);
        }
    }


    /// <summary>
    /// Ignores selections made while no search text is present.
    /// </summary>
    protected void OnFileSelected(string info)
    {
        if (Searching)
        {
            selectedRowChanged = true;
        }
    }

    protected void OnDirectorySelected(string info)
    {
        if (Searching)
        {
            selectedRowChanged = true;
        }
    }


    /// <summary>
    /// If no file was written at the temporary path, the row is destroyed. Otherwise its temporary
    /// flag is cleared.
    /// </summary>
    public void OnEndRecording()
    {
        if (tempRecRow && !File.Exists(tempRecRow.fullpath))
        {
            Destroy(tempRecRow.gameObject);
        }
        else if (tempRecRow)
        {
            tempRecRow.isTemp = false;
        }
    }

    public void ClearSearch()
    {
        if (!string.IsNullOrEmpty(searchField.text))
        {
            // Clearing goes through DoSearch with the empty string, which restores the tree view;
            // it is skipped when the text is already empty.
            searchField.text = "";
            DoSearch(searchField.text);
        }
    }

    public void DoSearch(string value)
    {
        fileSearching.Value = string.IsNullOrEmpty(value);

        if (fileSearching.Value)
        {
            // The selected file takes precedence over the selected directory as the row to scroll
            // to.
            ExplorerRow searchCenter = null;

            if (!string.IsNullOrEmpty(selectedFile.Value))
            {
                searchCenter = ExplorerRow.GetRow(selectedFile.Value);
            }
            else if (!string.IsNullOrEmpty(selectedDirectory.Value))
            {
                searchCenter = ExplorerRow.GetRow(selectedDirectory.Value);
            }

            bool scrollToFile = false;
            int index = 0;

            // The tree only scrolls when a row was selected during the search. That row's
            // ancestors are opened first so it becomes visible.
            if (searchCenter && selectedRowChanged)
            {
                index = ExplorerRow.VisibleIndexOf(searchCenter);
                scrollToFile = true;
                ExplorerRow row = searchCenter;
                while (row.parent != null)
                {
                    row.parent.IsOpen = true;
                    row = row.parent;
                }
            }

            // Safe from looping: SortRows calls DoSearch again only when the search text is
            // non-empty, which takes the other branch.
            SortRows();

            if (scrollToFile)
            {
                var count = Mathf.Max(1, ExplorerRow.TotalVisible());
                // The scroll position counts 1 as the top. For example, index 5 among 20 visible
                // rows gives 1 - 5/20 = 0.75. The Max guards against dividing by zero when no rows
                // are visible.
                StartCoroutine(FixScrollPosition(1 - (index * 1.0f / count), 0));
            }
        }
        else
        {
            foreach (var e in ExplorerRow.rows)
            {
                // Each row filters itself against the text; afterwards the list scrolls to the
                // top.
                e.ApplySearch(value);
            }

            StartCoroutine(FixScrollPosition(1, 0));
        }

        Debug.Log("Searching : " + value);
    }

    public bool Searching
    {
        get
        {
            return !string.IsNullOrEmpty(searchField.text);
        }
    }

    public void OnStartRecording()
    {
        // The temporary row goes under the selected directory's row and is named after the file
        // name of the active recording's path.
        tempRecRow = CreateTempFile(ExplorerRow.GetRow(selectedDirectory.Value), CrossPlatform.Filename(activeRecording.Value.fullpath));

        ExplorerRow row = tempRecRow;

        while (row.parent != null)
        {
            row.parent.IsOpen = true;
            row = row.parent;
        }

        SortRows();

        // Recorded on ExplorerRow as the most recent recording row.
        ExplorerRow.lastRecorded = tempRecRow;

        Debug.Log("Creating temp file...");
    }

    public void OnSolutionSelected(Solution solution)
    {
        foreach (var e in ExplorerRow.rows)
        {
            Destroy(e.gameObject);
        }

        // Stored folder paths relative to the recordings path decide which rebuilt folders start
        // open.
        var memory = currentProjectFile.Value.openHierarchy;

        var info = new DirectoryInfo(solution.recordingsPath);
        ConstructDirectories(null, info, memory);

        StartCoroutine(FixScrollPosition(1, 0));
    }

    IEnumerator FixScrollPosition(float posV, float posH)
    {
        // Waits two frames before setting the scroll position, letting the content's layout settle
        // after row changes.
        yield return null;
        yield return null;
        scroller.verticalNormalizedPosition = posV;
        scroller.horizontalNormalizedPosition = posH;
    }

    void ConstructDirectories(ExplorerRow parent, DirectoryInfo info, List<string> memory)
    {
        // The export folder and .telridex folders are left out of the tree, with everything beneath
        // them.
        if (info.FullName == SolutionUtils.FullExportFolder(currentSolution.Value, currentProjectFile.Value))
        {
            return;
        }

        if (info.Name == ".telridex")
        {
            return;
        }

        var newRow = Instantiate(rowPrefab).GetComponentPerformance<ExplorerRow>();
        newRow.gameObject.SetActive(true);
        newRow.isFolder = true;
        // The stored paths drop the recordings path prefix. With recordings at "C:/R", the folder
        // "C:/R/scene-1" is looked up as "/scene-1".
        newRow.IsOpen = memory.Contains(info.FullName.Substring(currentSolution.Value.recordingsPath.Length));
        newRow.Init(parent, info.Name, parent == null ? 0 : parent.level + 1, info.FullName);

        // Rows are added flat under content in creation order, so the folder comes before its
        // files and subfolders.
        newRow.transform.SetParent(content, false);

        foreach (var eFile in new FileSystemEnumerator<FileInfo>(info.GetFiles()))
        {
            // Only .srec and .fbx files get rows; other files are left out of the tree.
            if (eFile.Extension == ".srec" || eFile.Extension == ".fbx")
            {
                var newFile = Instantiate(rowPrefab).GetComponentPerformance<ExplorerRow>();
                newFile.gameObject.SetActive(true);
                newFile.isFolder = false;
                newFile.Init(newRow, eFile.Name, newRow == null ? 0 : newRow.level + 1, eFile.FullName);
                newFile.transform.SetParent(content, false);
            }
        }

        foreach (var e in new FileSystemEnumerator<DirectoryInfo>(info.GetDirectories()))
        {
            ConstructDirectories(newRow, e, memory);
        }
    }

    public ExplorerRow CreateTempFile(ExplorerRow parent, string uniqueName)
    {
        var newRow = Instantiate(rowPrefab).GetComponentPerformance<ExplorerRow>();
        newRow.gameObject.SetActive(true);
        Debug.Log(parent.fullpath);
        newRow.Init(parent, uniqueName, parent.level + 1, CrossPlatform.Path(parent.fullpath, uniqueName));
        newRow.isFolder = false;
        newRow.isTemp = true;
        return newRow;
    }

    public ExplorerRow CreateTempFolder(ExplorerRow parent, string basename = null)
    {
        var newRow = Instantiate(rowPrefab).GetComponentPerformance<ExplorerRow>();
        newRow.gameObject.SetActive(true);
        // With no basename given, a folder directly under the root row defaults to "scene-1", and
        // one deeper defaults to "group-1". MakeUniqueName then resolves the name against the
        // parent's path.
        basename = basename ?? (parent.parent == null ? "scene-1" : "group-1");
        var name = CrossPlatform.MakeUniqueName(basename, parent.fullpath);
        newRow.Init(parent, name, parent.level + 1, CrossPlatform.Path(parent.fullpath, name));
        newRow.isFolder = true;
        newRow.isTemp = true;
        return newRow;
    }

    /// <summary>
    /// Sorts all rows by search
    /// </summary>
    public void SortRows()
    {
        // Detaching all rows first means the reattach below alone decides their sibling order.
        foreach (var e in ExplorerRow.rows)
        {
            e.transform.SetParent(null);
        }

        // Sorting starts from the row for the recordings path, using the existing row tree rather
        // than the disk.
        var row = ExplorerRow.GetRow(currentSolution.Value.recordingsPath);

        SortRows(row);

        if (Searching)
        {
            DoSearch(searchField.text);
        }
    }

    void SortRows(ExplorerRow row)
    {
        row.Reset();
        row.transform.SetParent(content);
        row.transform.localScale = Vector3.one;

        // SetParent appends a row as the last sibling, so each folder's files are placed right
        // after it and before its subfolders' rows.
        foreach (var e in row.children)
        {
            if (e.IsFile)
            {
                e.Reset();
                e.transform.SetParent(content);
                e.transform.localScale = Vector3.one;
            }
        }

        foreach (var e in row.children)
        {
            if (e.isFolder)
            {
                SortRows(e);
            }
        }
    }

    /// <summary>
    /// Sorts all Rows
    /// </summary>
    public void SortExplorer()
    {
        // Unlike SortRows, this walks the folders on disk and re-initialises each existing row's
        // parent, level and path from what it finds.
        foreach (var e in ExplorerRow.rows)
        {
            e.transform.SetParent(null);
        }

        var info = new DirectoryInfo(currentSolution.Value.recordingsPath);
        SortDirectories(null, info);

        foreach (var e in ExplorerRow.rows)
        {
            e.Reset();
        }

        if (Searching)
        {
            DoSearch(searchField.text);
        }
    }

    void SortDirectories(ExplorerRow parent, DirectoryInfo info)
    {
        // Directories with no existing row are skipped along with their subtree; files on disk
        // with no existing row are skipped.
        var row = ExplorerRow.GetRow(info.FullName);
        if (!row)
        {
            return;
        }
        row.isFolder = true;
        row.Init(parent, info.Name, parent == null ? 0 : parent.level + 1, info.FullName);
        row.Reset();
        row.transform.SetParent(content);

        // Same extension filter as ConstructDirectories, so the order matches a fresh build.
        foreach (var eFile in new FileSystemEnumerator<FileInfo>(info.GetFiles()))
        {
            if (eFile.Extension == ".srec" || eFile.Extension == ".fbx")
            {
                var file = ExplorerRow.GetRow(eFile.FullName);
                if (!file)
                {
                    continue;
                }
                file.isFolder = false;
                file.Init(row, eFile.Name, row == null ? 0 : row.level + 1, eFile.FullName);
                file.Reset();
                file.transform.SetParent(content);
            }
        }

        foreach (var e in new FileSystemEnumerator<DirectoryInfo>(info.GetDirectories()))
        {
            SortDirectories(row, e);
        }
    }

    private void Hide()
    {
        // The width is scaled by the UI scale factor so the target x puts the whole panel one unit
        // past the left screen edge.
        var width = _myRectTransform.rect.width * UIScaler.I.scaleFactor.Value;
        iTween.MoveTo(gameObject, iTween.Hash("x", -width - 1, "time", hideSpeed, "easetype", hideEaseType));
        showing = false;
    }

    private void Show()
    {
        var width = _myRectTransform.rect.width;
        float localScale = UIScaler.I.scaleFactor.Value;
        iTween.MoveTo(gameObject, iTween.Hash("x", 0, "time", hideSpeed, "easetype", hideEaseType));
        showing = true;
    }

    private void Update() 
    {
        Studio.Scripts.Definitions.Performance.Performance.Measure("ExplorerPanel.Update", () =>
        {
            var width = _myRectTransform.rect.width * UIScaler.I.scaleFactor.Value;

            // && binds tighter than ||, so a locked browser meets this condition wherever the
            // mouse is. Unlocked, the mouse must be within 100 pixels of the left edge, above y 76
            // and more than 60 below the top.
            if (Input.mousePosition.x < 100 && Input.mousePosition.y < Screen.height - 60 && Input.mousePosition.y > 76 || lockSetting)
            {
                if (!showing)
                {
                    // The panel is not shown while a project panel is active or while an active
                    // "SettingsDropDown" object exists.
                    if (!ProjectView.I.ActivePanel)
                    {
                        var g = GameObject.Find("SettingsDropDown");

                        if (!(g?.activeSelf ?? false))
                        {
                            Show();
                        }
                    }
                }
            }

            // Hides when the mouse moves more than 100 pixels past the panel's scaled width, or
            // whenever a project panel is active.
            if (showing && Input.mousePosition.x > width + 100 || ProjectView.I.ActivePanel)
            {
                // A locked browser is only hidden for an active project panel.
                if (!lockSetting || ProjectView.I.ActivePanel == true)
                {
                    if (ExportPanel.I != null)
                    {
                        // Hiding also requires that the export panel exists and is not shown
                        // detached, and that the right-click menu exists and is closed.
                        if (!ExportPanel.I.gameObject.activeSelf || ExportPanel.I.CurrPlacement != ExportView.Placement.DETACHED)
                        {
                            if (RightClickExplorerOptions.I != null && !RightClickExplorerOptions.I.isOpen)
                            {
                                if (showing)
                                {
                                    Hide();
                                }
                            }
                        }
                    }
                }
            }
        });
    }

    void LateUpdate()
    {
        // Positioning waits until the UI loader reports everything loaded.
        if (!UI_Loader.FullyLoaded) return;

        UpdatePosition();
    }

    public void UpdatePosition()
    {
        var timelineY = 0.0f;

        // The timeline's top edge in unscaled units, plus heightAddition, clamped below at 0.
        timelineY = (Panel_RecorderTimeLine.transform.position.y / UIScaler.I.scaleFactor.Value) + Panel_RecorderTimeLine.GetComponentPerformance<RectTransform>().rect.height + heightAddition;

        if (timelineY < 0) timelineY = 0;


        var x = transform.position.x;
        var y = 60 + timelineY;
        // The height fills the unscaled screen from the panel's top down to 60 units above the
        // timeline's top. For example, a 1080-unit screen with timelineY 200 gives 1080 - 260 =
        // 820.
        _myRectTransform.sizeDelta = new Vector2(_myRectTransform.sizeDelta.x, (Screen.height / UIScaler.I.scaleFactor.Value) - y);
        // Keeps the panel's top at the distance captured in Start, scaled by the current UI scale.
        transform.position = new Vector3(x, Screen.height - (posY * UIScaler.I.scaleFactor.Value), transform.position.z);
    }

    public void ToggleLock(int lockState)
    {
        // State 0 locks the browser; the value is also stored as a setting.
        lockSetting = (lockState == 0);
        SetSetting(SolutionSettingsManager.Setting.browser_lock, (lockState == 0));
    }

    public void OpenExportFolder()
    {
        CrossPlatform.OpenInExplorer(SolutionUtils.FullExportFolder(currentSolution.Value, currentProjectFile.Value));
    }
}

public class ExplorerPanelUtils
{

}
