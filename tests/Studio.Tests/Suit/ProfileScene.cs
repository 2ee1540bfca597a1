/*
 * Builds in the test player the body profile objects that the profile tests drive. Start wires a
 * profile store with a binary persistor into a warehouse and loads its profiles. Panel takes that
 * store and hangs a body dimensions panel and its profile view under a new canvas, and List hangs
 * a profile list under another. Each builder creates its holder inactive, fills in the references,
 * then activates it, so the components start fully wired. Files reports what was persisted under
 * the profiles folder.
 */
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Smartsuit.Studio.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Studio.Tests.Suit
{
    // What the studio scene wires for body profiles: the profile store with its binary persistor in
    // a StoreWarehouse, loaded at start; under a canvas the body dimensions panel with its profile
    // view (one head per profile), or the profile list with its rows.
    static class ProfileScene
    {
        /// <summary>
        /// File names only, sorted, so a test can compare them with an exact array whatever order
        /// the directory returns them in.
        /// </summary>
        public static string[] Files() =>
            Directory.GetFiles(Path.Combine(Application.persistentDataPath, "profiles")).Select(Path.GetFileName).OrderBy(f => f).ToArray();

        // A start of the studio on Application.DataFolder, which the profiles folder outlives.
        public static StoreBodyModel Start()
        {
            Player.Reset();
            new GameObject("io").AddComponent<IOWarehouseSetup>();
            var store = ScriptableObject.CreateInstance<StoreBodyModel>();
            store.persistor = ScriptableObject.CreateInstance<SourcePersistorBodyModelBinary>();
            store.profiles = ScriptableObject.CreateInstance<DataSourceBodyProfiles>();
            var warehouse = new GameObject("Stores");
            // Kept inactive until its stores field is set, so the warehouse starts with the store
            // already in it.
            warehouse.SetActive(false);
            Scene.Wire(warehouse.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { store });
            warehouse.SetActive(true);
            // Loading comes after activation, so it runs with the warehouse already started on
            // this store.
            store.LoadProfiles();
            return store;
        }

        // The panel after the scene's first frames, with a project open (the dashboard hidden).
        public static BodyDimensionsPanel Panel(StoreBodyModel store)
        {
            new GameObject("ProjectView").AddComponent<ProjectView>().Hide();
            // The canvas stays inactive until every reference below is set; it is activated just
            // before the frames run.
            var canvas = Canvas();
            var panel = Add<BodyDimensionsPanel>(canvas, "BodyDimensions");
            var t = panel.transform;
            panel.helper = new GameObject("Helper").AddComponent<DimensionHelper>();
            panel.helper.pivot = panel.helper.transform;
            panel.helper.cam = new GameObject("Camera").AddComponent<Camera>();
            panel.ruller = Add<UIRuller>(t, "Ruller");
            // The ruller renders through the helper's camera, so both share one Camera.
            panel.ruller.renderTextureCamera = panel.helper.cam;
            panel.loader = new GameObject("Loader");
            panel.nameErrorIndicator = new GameObject("NameError");
            panel.nameErrorText = Add<Text>(t, "NameErrorText");
            panel.nameErrorOutline = Add<Outline>(t, "NameOutline");
            panel.heightErrorOutline = Add<Outline>(t, "HeightOutline");
            panel.selectedProfileTxt = Add<Text>(t, "Selected");
            panel.headerText = Add<Text>(t, "Header");
            panel.suitnameTxt = Add<Text>(t, "Suit");
            panel.suitProfileTxt = Add<InputField>(t, "ProfileName");
            panel.nameField = Add<InputField>(t, "Name");
            panel.SaveSuccesButton = Success(t, "Save");
            panel.ApplySuccessToSuitButton = Success(t, "Apply");
            panel.SaveAsButton = Add<Button>(t, "SaveAs");
            // A Toggle and a StudioToggle on one object, with a Slider image holding a Thumb child
            // under it.
            var shoes = Add<Toggle>(t, "Shoes").gameObject.AddComponent<StudioToggle>();
            new GameObject("Thumb").transform.SetParent(Add<Image>(shoes.transform, "Slider").transform, false);
            // No body input fields are given, so the panel gets an empty field array, with only
            // the shoes toggle and colour image.
            panel.localInput = new BodyDimensionsPanel.BodyInput { _fields = new BodyInputField[0], shoesToggle = shoes, colorImg = Add<Image>(t, "Colour") };
            panel.confirmClosePop = Add<ConfirmPanel>(canvas, "ConfirmClose");
            panel.confirmClosePop.settings.IgnoreBlocking = true;

            var head = new GameObject("ProfileHead");
            // The head is inactive and not under the canvas; the profile view receives it as its
            // prefab.
            head.SetActive(false);
            var prefab = head.AddComponent<ProfileHead>();
            prefab.pNameTxt = Add<Text>(head.transform, "Name");
            prefab.colorImg = Add<Image>(head.transform, "Colour");
            panel.profileView = Add<ProfileView>(canvas, "Profiles");
            panel.profileView.profilesSet = store.profiles;
            panel.profileView.prefab = prefab;
            // Heads go under the profile view's own transform.
            panel.profileView.container = panel.profileView.transform;
            canvas.gameObject.SetActive(true);
            Player.RunFrames(2);
            return panel;
        }

        // The profile list, with an event system for the rename field.
        public static ProfileSelect List()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var canvas = Canvas();
            var select = Add<ProfileSelect>(canvas, "ProfileSelect");
            select.options = new GameObject("Options");
            select.container = select.transform;
            select.scroller = Add<ScrollRect>(canvas, "Scroll");
            // The row is created with a RectTransform and left inactive, as the list's row prefab.
            var row = new GameObject("Row", typeof(RectTransform));
            row.SetActive(false);
            select.rowPrefab = row.AddComponent<ProfileOption>();
            select.rowPrefab.nameTxt = Add<Text>(row.transform, "Name");
            select.rowPrefab.renameField = Add<InputField>(row.transform, "Rename");
            // The rename field starts hidden.
            select.rowPrefab.renameField.gameObject.SetActive(false);
            canvas.gameObject.SetActive(true);
            Player.RunFrames(2);
            return select;
        }

        /// <summary>
        /// Returns an inactive canvas; callers activate it after wiring what sits under it.
        /// </summary>
        static Transform Canvas()
        {
            var canvas = new GameObject("Canvas");
            canvas.SetActive(false);
            canvas.AddComponent<Canvas>();
            return canvas.transform;
        }

        static T Add<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            // Passing false for worldPositionStays keeps the child's local transform unchanged
            // under the new parent.
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        static SuccessButton Success(Transform parent, string name)
        {
            var button = Add<Button>(parent, name);
            // The SuccessButton is pointed at the Button on the same object.
            var success = button.gameObject.AddComponent<SuccessButton>();
            success.button = button;
            return success;
        }
    }
}
