/*
 * Drives a single context menu for explorer rows. Show records the clicked row, enables the
 * buttons that fit the given mode, and then places the popup at the mouse over one or two frames.
 * Each action method forwards to the stored row and then hides the menu. Hide clears the row, so
 * actions only work between a Show and the next Hide. LateUpdate closes the menu on any left or
 * right click that lands outside it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Studio.Scripts.Definitions.Performance;
using Studio.Scripts.Jalvorix.UI.Panels.FloatingPanels.FloatingPanelShared;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class RightClickExplorerOptions : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the most recently awoken instance wins.
        /// </summary>
        public static RightClickExplorerOptions I;

        /// <summary>
        /// Added to the mouse position when the popup is placed.
        /// </summary>
        public Vector3 mouseOffset;

        [HideInInspector] public ExplorerRow row;

        public enum Mode {
            RootDirectory,
            Directory,
            Recording,
            Multiselect
        }

        private bool firstTime = true;

        private RectTransform trans;

        public Button exportButton;
        public Button loadRecordingButton;
        public Button unloadRecordingButton;
        public Button newSceneButton;
        public Text newSceneText;
        public Button renameButton;
        public Button deleteButton;
        public Button openFolderButton;

        public string newScene = "New scene";
        public string newGroup = "New group";
        /// <summary>
        /// Reads only this GameObject's own active flag, not whether its parents are active.
        /// </summary>
        public bool isOpen
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        private void Awake()
        {
            I = this;
        }

        private void Start()
        {
            trans = this.GetComponentPerformance<RectTransform>();
        }

        public void Show(ExplorerRow row, Mode mode)
        {    
            IPanel panel = this.GetComponentPerformance<IPanel>();
            panel.PanelVisibility = true;

            // Kept for the action methods; Hide sets it back to null.
            this.row = row;

            switch (mode)
            {
                case Mode.RootDirectory:
                    newSceneText.text = newScene;
                    deleteButton.interactable = false;
                    newSceneButton.interactable = true;
                    renameButton.interactable = true;
                    openFolderButton.interactable = true;
                    loadRecordingButton.interactable = false;
                    unloadRecordingButton.interactable = false;
                    break;
                case Mode.Directory:
                    newSceneText.text = newGroup;
                    deleteButton.interactable = true;
                    newSceneButton.interactable = true;
                    renameButton.interactable = true;
                    openFolderButton.interactable = true;
                    loadRecordingButton.interactable = false;
                    unloadRecordingButton.interactable = false;
                    break;
                case Mode.Recording:
                    deleteButton.interactable = true;
                    // The create button's label follows the parent: a recording directly under a
                    // project offers a new scene, and any other recording offers a new group.
                    newSceneText.text = row.parent.IsProject ? newScene : newGroup;
                    // Unload is offered only when a recording is loaded in playback and its path
                    // matches this row's path.
                    unloadRecordingButton.interactable = (RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath == row.fullpath);
                    newSceneButton.interactable = true;
                    renameButton.interactable = true;
                    openFolderButton.interactable = true;
                    loadRecordingButton.interactable = true;
                    break;
                // Any unlisted mode falls through to the multiselect setup, which leaves only
                // Delete usable and keeps whatever create label was set last.
                default:
                case Mode.Multiselect:
                    deleteButton.interactable = true;
                    renameButton.interactable = false;
                    newSceneButton.interactable = false;
                    openFolderButton.interactable = false;
                    loadRecordingButton.interactable = false;
                    unloadRecordingButton.interactable = false;
                    break;
            }

            // Positioning runs as a coroutine because the first show has to wait a frame before
            // the popup's size is known.
            StartCoroutine(ShowEnum());
        }

        IEnumerator ShowEnum()
        {
            // Position outside of the screen when it's the first time we pop
            if (firstTime)
            {
                // The off-screen park and frame wait happen once per component; later shows reuse
                // the already computed layout size.
                firstTime = false;
                trans.position = new Vector3(-10000, -10000, 0);

                // wait for a frame so the width of the popup will be calculated
                yield return null;
            }

            // And finally place it where the mouse is
            transform.position = Input.mousePosition + mouseOffset;

            // if the right clicks popup goes off of the screen just move it up by the height it needs
            if (transform.position.y - trans.rect.height < 0)
            {
                // Example: with a zero offset, a mouse at y 50 and a height of 200, the check 50 -
                // 200 < 0 holds, so the popup moves up to y 250.
                trans.position += new Vector3(0, trans.rect.height, 0);
            }

        }

        void LateUpdate()
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                // Clicks inside the menu are ignored so its own buttons still receive them; the
                // rectangle test passes no camera, so it compares raw screen coordinates.
                if (isOpen && !RectTransformUtility.RectangleContainsScreenPoint(this.GetComponentPerformance<RectTransform>(), Input.mousePosition))
                {
                    Hide();
                }
            }
        }

        public void Hide()
        {
            // Cleared so that each later action needs a fresh Show.
            row = null;
            IPanel panel = this.GetComponentPerformance<IPanel>();
            panel.PanelVisibility = false;
        }

        public void Rename()
        {
            row.Rename();
            Hide();
        }
        public void Delete()
        {
            row.Delete();
            Hide();
        }
        public void NewFolder()
        {
            row.NewFolder();
            Hide();
        }
        public void ShowInExplorer()
        {
            row.ShowInExplorer();
            Hide();
        }
        public void LoadRecording()
        {
            row.LoadRecording(false);
            Hide();
        }

        public void Export()
        {
            row.Export();
            Hide();
        }

        public void UnloadRecording()
        {
            row.UnloadRecording();
            Hide();
        }

        public void Duplicate()
        {
            row.DuplicateFirstSuit();
            Hide();
        }
    }
}
