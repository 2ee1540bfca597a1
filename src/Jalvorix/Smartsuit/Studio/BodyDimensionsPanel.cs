/*
 * Edits body-dimension profiles and applies them to a suit actor. Two models are kept:
 * selectedProfile is the stored one and bufferProfile is a clone that every UI edit writes into.
 * The SetValues coroutine copies the buffer back into the form and into the DimensionHelper
 * preview, and UpdateButtons enables saving by comparing buffer against selection. Saving either
 * copies the buffer into the selected profile or adds the buffer to the store. Applying sends
 * dimensions to a live suit, or writes them into the current recording's meta file during
 * playback.
 */
namespace Jalvorix.Smartsuit.Studio
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Data;
    using JetBrains.Annotations;
    using Newtonsoft.Json;
    using NorreNix;
    using Studio;
    using global::Studio.Scripts.Definitions;
    using global::Studio.Scripts.Definitions.Performance;
    using global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data;
    using global::Studio.Scripts.Jalvorix.Smartsuit.Studio.Data.Sources;
    using UnityEngine;
    using UnityEngine.UI;

    public class BodyDimensionsPanel : StudioPanel, IHaveSerializedProperty
    {
        /// <summary>
        /// Widgets for one editing form. field does a linear search and returns the first field
        /// with that dimension, or null if there is none. hasFocus reports whether any field is
        /// being typed in.
        /// </summary>
        [Serializable]
        public struct BodyInput
        {
            public Studio.UI.StudioToggle shoesToggle;

            public BodyInputField[] _fields;

            public Image colorImg;

            public BodyInputField field(BodyModel.Dimension dimension)
            {
                for (int i = 0; i < _fields.Length; i += 1)
                {
                    if (_fields[i].dimension == dimension)
                        return _fields[i];
                }
                return null;
            }

            public bool hasFocus()
            {
                for (int i = 0; i < _fields.Length; i += 1)
                {
                    if (_fields[i].input.isFocused)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Fetched from StoreWarehouse in Start. The name checks, saving and the profile-choosing
        /// ShowPanel overload all read it.
        /// </summary>
        private StoreBodyModel profilesStore;

        public static BodyDimensionsPanel I;
        public SmartsuitStudioActor actor;
        /// <summary>
        /// Working copy edited by the form. It is compared with selectedProfile to detect unsaved
        /// changes.
        /// </summary>
        public BodyModel bufferProfile;
        public BodyModel selectedProfile;

        public bool bufferIsDifferent = false;

        public Text selectedProfileTxt, headerText;
        public InputField suitProfileTxt;
        public InputField nameField;

        public GameObject loader;

        public DimensionHelper helper;

        public RectTransform colorPickerPosition;

        public Button
            SaveButton;

        public SuccessButton
            SaveSuccesButton;

        public Button SaveAsButton;
        public Button ApplyToSuitButton;
        public SuccessButton ApplySuccessToSuitButton;

        public GameObject nameErrorIndicator;
        public Text nameErrorText;

        public Outline nameErrorOutline;
        public Outline heightErrorOutline;

        public Jalvorix.Units.UnitType units = Units.UnitType.Centimeter;

        public float applyAlphaWhenNoSuit = 0.1f;


        public UIRuller ruller;

        public ConfirmPanel confirmClosePop;

        public iTween.EaseType showEase;
        public float showTime = 1.0f;
        public ProfileView profileView;

        public InputField colordebug;

        [SerializeField] private ProjectFileReference _currentProject;
        [SerializeField] private SolutionReference _currentSolution;
        [SerializeField] private DataSourceBin _bins;

        public PanelRegionManager.PanelHook profileSelectorHook;
        public PanelRegionManager.PanelHook diagnosticsHook;
        public PanelRegionManager.PanelHook dashboardHook;
        
        public Color DashBoardColor = Color.black;

        /// <summary>
        /// Set by every ShowPanel call that reaches the main overload. SaveBufferedProfile reads it
        /// only when it adds a new profile.
        /// </summary>
        bool autoAddToProject = false;

        public BodyInput localInput;
        public BodyInput suitInput;
        public Text suitnameTxt;
        public GameObject profileSelector;
        public GameObject profilePrefab;
        
        /// <summary>
        /// Puts the body onto the actor's ScaleAvatar, refreshes the avatar and shows the body's
        /// profile name. The live apply callbacks call this on success.
        /// </summary>
        public void setBody(SmartsuitActor in_actor, Body body)
        {
            Debug.Log("setting body " + body.ProfileName + " on " +in_actor.name);
            var newModel = new BodyModel();
            newModel.body = body;
            in_actor.GetComponentInChildrenPerformance<ScaleAvatar>().AvatarBodyModel.body = body;
            in_actor.GetComponentInChildrenPerformance<ScaleAvatar>().Refresh();
            suitProfileTxt.text = body.ProfileName;
        }

        

        public void ChangeProfileColor()
        {
            // The colour picker callback writes the chosen colour into the buffer and then
            // refreshes the form and buttons.
            StudioBehavior.Panel_ColorPicker.ShowPanel(colorPickerPosition, delegate (Color c)
            {
                bufferProfile._Color = c;
                StartCoroutine(SetValues(localInput, bufferProfile));
                UpdateButtons();
            });
        }

        [UsedImplicitly]
        public bool IsMale
        {
            get
            {
                return bufferProfile.Male > 0;
            }
            // Any assignment marks the buffer male (Male 1, Female 0) and redraws.
            set
            {
                bufferProfile.Male = 1;
                bufferProfile.Female = 0;
                StartCoroutine(SetValues(localInput, bufferProfile));
                UpdateButtons();
            }
        }

        [UsedImplicitly]
        public bool IsFemale
        {
            get
            {
                return bufferProfile.Female > 0;
            }
            // Any assignment marks the buffer female (Female 1, Male 0) and redraws.
            set
            {
                bufferProfile.Female = 1;
                bufferProfile.Male = 0;
                StartCoroutine(SetValues(localInput, bufferProfile));
                UpdateButtons();
            }
        }

        public void SetShoes(bool isOn)
        {
            bufferProfile.HasShoes = isOn;
            StartCoroutine(SetValues(localInput, bufferProfile));
            UpdateButtons();
        }

        /// <summary>
        /// Only HandLength is copied from the other model.
        /// </summary>
        public void CopyHands(BodyModel copyFrom)
        {
            bufferProfile.setDimension(BodyModel.Dimension.HandLength, copyFrom.HandLength);
            StartCoroutine(SetValues(localInput, bufferProfile));
            UpdateButtons();
        }



        /// <summary>
        /// Drives the save buttons and decides whether HidePanel asks for confirmation.
        /// </summary>
        public bool BufferedChanged
        {
            get
            {
                return bufferProfile.IsDifferentFrom(selectedProfile);
            }
        }

        /// <summary>
        /// Writes happen after the current frame ends. Each field gets its dimension value
        /// formatted in the panel's units.
        /// </summary>
        private IEnumerator SetValues(BodyInput bodyInput, BodyModel body, bool applyToScaleAvatar = true)
        {
            yield return new WaitForEndOfFrame();

            for (int i = 0; i < bodyInput._fields.Length; i += 1)
            {
                bodyInput._fields[i].SetValue(body.getDimension(bodyInput._fields[i].dimension), units);
            }

            bodyInput.shoesToggle.Toggle.isOn = body.HasShoes;
            bodyInput.colorImg.color = body._Color;
            if (colordebug)
                colordebug.text = ColorPicker.HexOfColor(body._Color);

            // The preview gets a fresh BodyModel with the first 19 Dimension values copied by
            // index, plus colour, shoes and gender. It is not given the source model itself.
            if (applyToScaleAvatar)
            {
                var set = new BodyModel();
                
                for (int i = 0; i < 19; i++)
                {
                    set.setDimension((BodyModel.Dimension)i, body.getDimension((BodyModel.Dimension)i));
                }
                
                set._Color = body._Color;
                set.HasShoes = body.HasShoes;
                set.Male = body.Male;
                set.Female = body.Female;
                
                helper.setBodyModel(set);
                helper.AvatarColor = body._Color;
                helper.Center();
            }

            // The name box always shows bufferProfile's name, whatever model was passed as body.
            suitProfileTxt.text = bufferProfile.name;
        }


        public void ShowPanel(BodyModel profile, bool keepActor, bool autoAdd, int placement = 1)
        {
            // keepActor keeps the panel's current actor; otherwise the actor becomes null.
            ShowPanel(keepActor ? actor : null, profile,autoAdd, placement);
        }

        public void ShowPanel(BodyModel profile, bool keepActor, int placement = 1)
        {
            ShowPanel(keepActor ? actor : null, profile, autoAddToProject, placement);
        }
        public void ShowPanel(SmartsuitActor actor, BodyModel profile, bool autoAdd = false, int placement = 1)
        {
            // This is an explicit cast, so an actor that is not a SmartsuitStudioActor throws
            // InvalidCastException; null passes through.
            ShowPanel((SmartsuitStudioActor)actor, profile, autoAdd, placement);
        }

        public void ShowPanel(SmartsuitStudioActor actor, BodyModel profile, bool autoAdd, int placement = 1)
        {
            this.autoAddToProject = autoAdd;
            helper.gameObject.SetActive(true);
            suitnameTxt.text = "";
            this.actor = actor;
            // A null profile means a new one is being created. It gets the "Create profile" header
            // and a new BodyModel.
            bool afterCreate = profile == null;
            headerText.text = afterCreate ? "Create profile" : "Edit profile";

            // In the dashboard no actor is bound. The panel also blocks clicks behind it and uses
            // the dashboard background; elsewhere it is transparent and lets clicks through.
            if (isInDashboard)
            {
                this.actor = null;
                settings.blockClicksBehind = true;
                settings.background = DashBoardColor;
            }
            else
            {
                if (this.actor == null)
                    Debug.Log("actor missing");

                settings.blockClicksBehind = false;
                settings.background = Color.clear;
            }


            if (!gameObject.activeSelf)
            {
                ShowPanel();
            }

            if (profile == null)
            {
                profile = new BodyModel();
            }

            StartCoroutine(SetValues(localInput, bufferProfile));
            SetProfile(profile);
            ApplySuccessToSuitButton.ResetProcess();
            UpdateButtons();
            // A freshly created profile moves keyboard navigation to the first selectable.
            if (afterCreate)
            {
                PanelNavigator nav = this.GetComponentPerformance<PanelNavigator>();
                if (nav)
                {
                    nav.Deselect();
                    nav.select(0);
                }
            }
        }

        /// <summary>
        /// Placement 1 gives the blocking dashboard style. Any other value gives the transparent,
        /// click-through style.
        /// </summary>
        public void FixPosition(int placement = 1)
        {
            if (placement == 1)
            {
                settings.blockClicksBehind = true;
                settings.background = DashBoardColor;
            }
            else
            {
                settings.blockClicksBehind = false;
                settings.background = Color.clear;
            }
        }

        /// <summary>
        /// True while the ProjectView singleton is active and enabled.
        /// </summary>
        protected bool isInDashboard
        {
            get
            {
                return ProjectView.I.isActiveAndEnabled;
            }
        }

        public bool EditingExistingProfile
        {
            get {
                return profilesStore.profiles.Contains(selectedProfile);
            }
        }

        /// <summary>
        /// Opening the panel always clears any name error left from before.
        /// </summary>
        public override void ShowPanel()
        {
            base.ShowPanel();
            nameErrorIndicator.SetActive(false);
            nameErrorOutline.enabled = false;
        }

        /// <summary>
        /// Chooses the profile in three steps. An actor gets FindSameProfile for its hub ID. With
        /// no actor, the first stored profile is used, and failing that the default model.
        /// </summary>
        public void ShowPanel(SmartsuitStudioActor actor, int placement = 1)
        {
            Debug.Log("Selected profile is : " + bufferProfile.name);
            suitnameTxt.text = actor ? actor.HubID : "";
            this.actor = actor;
            ShowPanel();
            StartCoroutine(SetValues(localInput, bufferProfile));

            if (actor)
            {
                SetProfile(profilesStore.FindSameProfile(actor.HubID));
            }
            else if (profilesStore.profiles.Count > 0)
                SetProfile(profilesStore.profiles.Data[0]);
            else
                SetProfile(BodyModel.Default());

            UpdateButtons();
        }

        public void ShowProfileOption()
        {
            profileSelector.SetActive(!profileSelector.activeSelf);
        }

        public void HideProfileOption()
        {
            profileSelector.SetActive(false);
        }

        /// <summary>
        /// The preview is hidden first. If the buffer has unsaved changes, the confirm popup opens
        /// and the panel stays open.
        /// </summary>
        public override void HidePanel()
        {
            helper.gameObject.SetActive(false);
            Debug.Log("Hide " + name);
            if (BufferedChanged)
            {
                Debug.LogWarning("Confirm Close.");
                confirmClosePop.ShowPanel();
                return;
            }

            confirmClosePop.HidePanel();
            base.HidePanel();
        }


        /// <summary>
        /// For a live suit, the dimensions are sent asynchronously and the loader and button show
        /// progress until a callback arrives. Success updates the avatar; failure resets the
        /// button. During playback, the body is set directly and a clone of the buffer is stored in
        /// the recording meta file under the actor's hub ID, then saved to disk.
        /// </summary>
        public void ApplyBodyDimensions()
        {
            var body = bufferProfile.body;
            if (actor.isLive)
            {
                loader.SetActive(true);
                Debug.Log("Apply Body dimensions to " + actor.name);
                I.ApplySuccessToSuitButton.StartProcess();
                actor.ApplyBodyDimensions(body, bodyBack =>
                {
                    setBody(actor, body);
                    loader.SetActive(false);
                    ApplySuccessToSuitButton.FinishedProcess();
                },
                () =>
                {
                    loader.SetActive(false);
                    ApplySuccessToSuitButton.ResetProcess();
                    Debug.LogError("Failed to apply body dimensions");
                });
            }
            else
            {
                actor.SetBody(body);
                RawPlayback.currentMetaFile.SetBodyModelForSuit(actor.HubID, bufferProfile.Clone());
                StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
            }
        }

        public static void ApplyBodyDimensions(SmartsuitStudioActor actor, BodyModel profile)
        {
            var body = profile.body;
            if (actor.isLive)
            {
                actor.ApplyBodyDimensions(body, bodyBack =>
                {
                    I.setBody(actor, body);
                },
                () =>
                {
                    Debug.LogError("Failed to apply body dimensions");
                });
            }
            else
            {
                actor.SetBody(body);
                RawPlayback.currentMetaFile.SetBodyModelForSuit(actor.HubID, profile.Clone());
                StoreWarehouse.Get<StoreRecMetaFile>().Save(RawPlayback.currentRecording.MetafilePath, RawPlayback.currentMetaFile);
            }
            
        }

        private IEnumerator GetBodyDimensionsEnum(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            GetBodyDimensions();

        }

        /// <summary>
        /// The loader stays on until either callback runs. The received body is only logged, not
        /// put into the buffer.
        /// </summary>
        public void GetBodyDimensions()
        {
            loader.SetActive(true);
            actor.GetBodyDimensions(body =>
                {
            Debug.Log("Body setted successfully.");
            loader.SetActive(false);
        },
            () =>
                {
                Debug.LogWarning("Something went wrong...");
                loader.SetActive(false);
                });
        }


        /// <summary>
        /// The field text is parsed in the panel's units and written to the buffer. AutoSize then
        /// runs on the buffer, and every field is rewritten from it.
        /// </summary>
        public void setLengthof(BodyModel.Dimension dimension)
        {
            BodyInputField f = localInput.field(dimension);
            if (f)
            {
                float dimensionValue = Units.Parse(f.input.text, units);
                bufferProfile.setDimension(dimension, dimensionValue);
                bufferProfile.AutoSize();
                UpdateValues();
                UpdateButtons();
            }
            else
            {
                Debug.LogError("Field missing or not set");
            }
        }

        public void UpdateValues()
        {
            StartCoroutine(SetValues(localInput, bufferProfile));
        }



        /// <summary>
        /// Moves keyboard focus one step on with the PanelNavigator.
        /// </summary>
        public void SelectHeightField()
        {
            Debug.Log("try to select height field");
            this.GetComponentPerformance<PanelNavigator>().nextSelectable();
        }


        /// <summary>
        /// Saving needs unsaved changes, a height above zero and a non-empty name. The height
        /// outline lights only for a named profile with negative height, so height 0 blocks saving
        /// without an outline. Save also requires ValidateNameExistance to pass. Save As instead
        /// requires that no profile other than the buffer has the name.
        /// </summary>
        private void UpdateButtons()
        {

            bool any = BufferedChanged && bufferProfile.TotalHeight > 0 && bufferProfile.name != "";
            heightErrorOutline.enabled = bufferProfile.name != "" && bufferProfile.TotalHeight < 0;

            Debug.Log("Updang buttons " + any);
            SaveSuccesButton.SetAvaliable(any && ValidateNameExistance(bufferProfile.name, false));

            SaveAsButton.interactable = any && profilesStore.profiles.OtherProfileWithSameName(bufferProfile.name, bufferProfile) == null;

            ApplySuccessToSuitButton.SetAvaliable(actor != null);

        }

        private void Awake()
        {
            I = this;
        }

        // Start is called before the first frame update
        private void Start()
        {
            base.Start();

            profilesStore = StoreWarehouse.Get<StoreBodyModel>();

            loader.SetActive(false);
            nameErrorIndicator.SetActive(false);
            nameErrorOutline.enabled = false;

            if (helper == null)
                helper = FindObjectOfType<DimensionHelper>();

            selectedProfile = null;
            confirmClosePop.HidePanel();
            HidePanel();

            ruller.renderTextureCamera = helper.cam;
        }

        /// <summary>
        /// The selection keeps the given reference and the buffer becomes a clone of it. Edits stay
        /// in the buffer until a save.
        /// </summary>
        public void SetProfile(BodyModel p)
        {
            selectedProfile = p;
            bufferProfile = p.Clone();
            nameErrorIndicator.SetActive(false);
            nameErrorOutline.enabled = false;
            StartCoroutine(SetValues(localInput, bufferProfile));
            selectedProfileTxt.text = p.name;
        }

        public void setBufferedName(InputField field)
        {
            // The typed text is checked, with the alert shown, before it becomes the buffer name.
            ValidateNameExistance(field.text, true);
            bufferProfile.name = field.text;
            UpdateButtons();
        }

        /// <summary>
        /// Checks run in order: duplicate first, then empty. Profiles compare against
        /// selectedProfile, so the selected profile's own name passes. With profiles A and B stored
        /// and A selected, typing "A" passes and "B" fails. The empty-name branch sets the outline
        /// and text but not the indicator.
        /// </summary>
        public bool ValidateNameExistance(string name, bool withAlert)
        {
            Debug.LogError("Validating: " + name +"");
            if (profilesStore.profiles.OtherProfileWithSameName(name, selectedProfile) != null)
            {
                Debug.LogError("Cannot save this. A profile with the same name already exists.");

                if (withAlert)
                {
                    nameErrorIndicator.SetActive(true);
                    nameErrorOutline.enabled = true;
                    nameErrorText.text = name + " already exists. Do you want to edit this profile?";
                }
                return false;
            }
            else  if (name == "")
            {
                if (withAlert)
                {
                    nameErrorOutline.enabled = true;
                    nameErrorText.text = "Profile needs a name.";
                }
               return false; 
            }
            else
            {
                Debug.LogError("Name validated correctly");
                if (withAlert)
                {
                    nameErrorIndicator.SetActive(false);
                    nameErrorOutline.enabled = false;
                }
                return true;
            }
        }

        /// <summary>
        /// Switches to the stored profile with the typed name, then reruns the name check against
        /// the new selection so the error display is refreshed.
        /// </summary>
        public void EditProfileByName()
        {
            SetProfile(profilesStore.profiles.GetProfileByName(nameField.text));
            ValidateNameExistance(nameField.text, true);
        }

        public void CancelProfileNameError()
        {
            nameErrorIndicator.SetActive(false);
        }

        /// <summary>
        /// The name checked here is the buffer name, the same one the empty check uses.
        /// </summary>
        public void SaveBufferedProfile()
        {
            if (bufferProfile.name == "")
                return;

            Debug.Log("Save Profile" + bufferProfile.name);
            if (!ValidateNameExistance(bufferProfile.name, true))
            {
                Debug.LogError("Failed to save... name issues");
                return;
            }

            nameErrorIndicator.SetActive(false);
            nameErrorOutline.enabled = false;
            heightErrorOutline.enabled = false;
            nameErrorIndicator.SetActive(false);

            // A stored profile is updated in place from the buffer. Otherwise the buffer object
            // itself is added and becomes the selection. With autoAdd, its uuid is also added to
            // the project's default profile names, the project is stored, and a live Bin is
            // created for it.
            if (profilesStore.profiles.Contains(selectedProfile))
            {
                Debug.Log("Saving profiles");
                selectedProfile.CopyFrom(bufferProfile);
                profilesStore.Store(selectedProfile);
                profileView.Refresh();
                SaveSuccesButton.FinishedProcess();
            }
            else
            {
                Debug.Log("Adding profile since it was missing in solution");
                profilesStore.Add(bufferProfile);
                selectedProfile = bufferProfile;
                profileView.Refresh();
                SaveSuccesButton.FinishedProcess();
                if (autoAddToProject)
                {
                    _currentProject.Value.defaultProfileNames.Add(selectedProfile.uuid);
                    StoreWarehouse.Get<StoreSolutionProject>().Store(_currentSolution, _currentProject);
                    _bins.Add(new Bin(selectedProfile){IsLive = true});
                }
            }

            // After an add, selection and buffer are the same object. Cloning separates them
            // again, so later edits do not alter the saved profile until the next save.
            bufferProfile = bufferProfile.Clone();
            confirmClosePop.HidePanel();
            UpdateButtons();
        }

        public void SaveBufferedProfileAsNew()
        {
            if (bufferProfile.name == "")
                return;

            // The duplicate check excludes the buffer itself. This path never adds the profile to
            // the project, and a clash only logs a warning.
            if (profilesStore.profiles.OtherProfileWithSameName(bufferProfile.name, bufferProfile) == null)
            {
                nameErrorIndicator.SetActive(false);
                heightErrorOutline.enabled = false;
                nameErrorOutline.enabled = false;
                Debug.Log("Save As Profile" + bufferProfile.name);
                profilesStore.Add(bufferProfile);
                selectedProfile = bufferProfile;
                bufferProfile = bufferProfile.Clone();
                profileView.Refresh();
            }
            else
            {
                Debug.LogWarning("Writing to other profile through save as not allowed.");
            }
            UpdateButtons();
        }

        #region IHaveSerializedProperty implementation

        /// <summary>
        /// Exposes the panel itself as its serialised property.
        /// </summary>
        public object Property => this;

        GameObject IHaveSerializedProperty.gameObject => base.gameObject;

        public void SaveProperty()
        {

        }

        #endregion
    }
}
