/*
 * Header bar for the studio scene: Awake stores the latest instance in the static I, Update
 * recolours the camera-focus and mirror buttons each frame once UI_Loader reports fully loaded,
 * and the public methods forward button presses to singletons such as CameraNavigation,
 * ActorTPoser, ProjectView and BodyDimensionsPanel. It also swaps between two environment objects
 * and decides when the ProjectView dashboard may be hidden, which depends on whether
 * currentSolution holds a non-deleted solution.
 */
using System;
using static NorreNix.SolutionSettingsManager;
using FenroVik;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Jalvorix.Smartsuit.Studio
{
    [StudioGenericComponent]
    public class HeaderPanel : StudioBehavior
    {
        /// <summary>
        /// Raised by ShowDashboardOnly, and by ShowDashboard only when it opens the dashboard;
        /// ToggleDashboard never raises it.
        /// </summary>
        public StudioEvent dashoboardShowedEvent;
        public SolutionReference currentSolution;
        /// <summary>
        /// Assigned in Awake, so with several instances the one that woke last is the one reached
        /// through I.
        /// </summary>
        public static HeaderPanel I;
        public Button CameraFocus;
        public Button mirrorImage;
        public Button DashboardButton;

        public Sprite DashboardOn;
        public Sprite DashboardOff;

        public Image environmentBtn;
        public Sprite checkersSprite;
        public Sprite forestSprite;

        public GameObject checkersEnvironment;
        public GameObject forestEnvironment;

        /// <summary>
        /// Reset to 0 by ShowDashboardOnly.
        /// </summary>
        [SerializeField] private IntVariable _currentView;

        /// <summary>
        /// Tracks which environment ToggleEnvironment last showed; starting at true makes the first
        /// toggle show the forest.
        /// </summary>
        private bool isCheckers = true;

        void Awake()
        {
            I = this;
        }

        void Start()
        {
            base.Start();
        }

        void Update()
        {
            if (!UI_Loader.FullyLoaded)
                return;

            CameraFocus.image.color = CameraNavigation.I.FollowsAll() ? Colors.Green : Colors.White;

            // Focusing needs at least one visible actor, so the button is disabled while none is
            // visible.
            CameraFocus.interactable = ActorsManager.VisibleActorsCount() > 0;

            mirrorImage.image.color = mirrorToggle.mirrored ? Colors.Green : Colors.White;
        }

        [StudioGenericMethod]
        public void ApplyLocalSettingsToSuits()
        {
            // Each live suit's Localizer decides in ApplyChangesIfNeeded whether it has anything
            // to apply.
            foreach (var suit in LiveAliveSuits)
            {
                suit.Localizer.ApplyChangesIfNeeded();
            }
        }

        [StudioGenericMethod]
        public void CalibrateSuit()
        {
            Debug.Log("Will calibrate with A-Pose");
            // Starts an A-pose through ActorTPoser with a 3-second duration argument.
            ActorTPoser.I.StartAPose(seconds: 3f);
        }

        public void CalibrationMarkerPeak()
        {
            ActorTPoser.I.Peak();
        }

        public void CalibrateHeading()
        {
        }

        public void ShowForest()
        {
            forestEnvironment.SetActive(true);
            checkersEnvironment.SetActive(false);
        }

        public void ToggleEnvironment()
        {
            // The flag flips first, so the branch below shows the new environment and the sprite
            // then matches it.
            isCheckers = !isCheckers;

            if (isCheckers)
            {
                ShowCheckers();
            }
            else
            {
                ShowForest();
            }

            environmentBtn.sprite = isCheckers ? checkersSprite : forestSprite;
        }

        public void ShowCheckers()
        {
            forestEnvironment.SetActive(false);
            checkersEnvironment.SetActive(true);
        }

        public void ToggleFollow()
        {
            CameraNavigation.I.ToggleFollow();
        }

        public void Focus()
        {
            CameraNavigation.I.Focus();
        }

        public void ToggleMonkey(int tState)
        {
            if (ActorsManager.I.allActors.Count == 0)
            {
                return;
            }

            foreach (var suit in ActorsManager.I.allActors)
            {
            }
        }

        public void ZeroLives()
        {
            ActorTPoser.I.ResetPositions();
        }

        public void ShowDebugRecorder()
        {
            DebugRecorderPanel.I.ShowPanel();
        }

        [StudioGenericMethod]
        public void ZeroCamera()
        {
            // After the reset, auto-follow is switched off if it was on, so the camera is left not
            // following.
            CameraNavigation.I.ResetToInitial();

            if (CameraNavigation.I.autoFollow)
                CameraNavigation.I.ToggleFollow();
        }

        [StudioGenericMethod]
        public void ChangeCameraAngle(Text text)
        {
            Debug.Log(text.text);
            CameraNavigation.I.ChangeCameraAngle(text.text);

            if (CameraNavigation.I.autoFollow)
                CameraNavigation.I.ToggleFollow();
        }

        [StudioGenericMethod]
        public static void TestGenericButton()
        {
            Debug.Log("Generic button called static class");
        }

        public void ShowQualityPanel()
        {
            QualitySettingsPanel.I.ShowPanel();
        }

        public void ShowBodyPanel()
        {
        }

        [StudioGenericMethod]
        public void ShowDashboardOnly()
        {
            // Opens the dashboard unconditionally, unlike ToggleDashboard, and also resets
            // _currentView to 0.
            BodyDimensionsPanel.I.HidePanel();
            ProjectView.I.Show();
            dashoboardShowedEvent.Raise();
            _currentView.Value = 0;
        }

        public void HideDashboard()
        {
            ProjectView.I.Hide();
        }

        public void ShowSceneOnly()
        {
            BodyDimensionsPanel.I.HidePanel();

            // Acts only while the dashboard is open; with a non-null, non-deleted, valid solution
            // it just hides it, otherwise, for example when currentSolution is null, it hides it
            // and starts a sandbox.
            if (ProjectView.I.ActivePanel)
            {
                if (currentSolution.Value != null &&
                    !currentSolution.Value.deleted &&
                    currentSolution.Value.ValidSolution)
                {
                    ProjectView.I.Hide();
                }
                else
                {
                    ProjectView.I.Hide();
                    ProjectView.I.StartSandbox();
                }
            }
        }

        [StudioGenericMethod]
        public void ShowProjectOnly()
        {
            // Unlike ShowSceneOnly, this does not check ValidSolution and never starts a sandbox;
            // with no usable solution nothing happens.
            if (currentSolution.Value != null && !currentSolution.Value.deleted)
                ProjectView.I.Hide();
        }

        public void ToggleDashboard()
        {
            BodyDimensionsPanel.I.HidePanel();

            // Closing requires a non-null, non-deleted solution, while opening is always allowed;
            // with no solution a click on an open dashboard leaves it open.
            if (ProjectView.I.ActivePanel)
            {
                if (currentSolution.Value != null && !currentSolution.Value.deleted)
                    ProjectView.I.Hide();
            }
            else
            {
                ProjectView.I.Show();
            }
        }

        [StudioGenericMethod]
        [Obsolete("Use toggle dashboard instead. This is left for compatibility reasons.")]
        public void ShowDashboard()
        {
            // Same behaviour as ToggleDashboard, except that opening also raises
            // dashoboardShowedEvent.
            BodyDimensionsPanel.I.HidePanel();

            if (ProjectView.I.ActivePanel)
            {
                if (currentSolution.Value != null && !currentSolution.Value.deleted)
                    ProjectView.I.Hide();
            }
            else
            {
                ProjectView.I.Show();
                dashoboardShowedEvent.Raise();
            }
        }
    }
}
