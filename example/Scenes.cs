/*
 * Registers every scene builder with Engine, including those of the other scene classes. It also
 * provides Add, Child, AddButton and AddUI, the helpers all builders use to make named GameObjects
 * under a parent. The Start scene builds the context view, the definitions, the start screen with
 * its age gate, and the LevelLoader. The LevelLoader's lists name the scenes that make up the
 * corridor, the map and a level. The tap-to-play scene builds the privacy canvas, its controller
 * and the select screen; the upload scene builds only the context view and the uploader.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What Unity builds from the game's scenes and prefabs, built here in code: just the objects,
    /// components, names and references that the game's code looks up.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Name of the first scene, whose builder is BuildStart.
        /// </summary>
        public const string First = "Start";

        public static void RegisterAll()
        {
            Engine.RegisterScene(First, BuildStart);
            Engine.RegisterScene("TapToPlay", BuildTapToPlay);
            // Load gets an empty builder; it is the LevelLoader's only masked scene.
            Engine.RegisterScene("Load", () => { });
            Engine.RegisterScene("UploadConfig", BuildUploadConfig);
            // Each class registers its own scenes and prefabs. MapScene registers Map and MapUI,
            // the names LevelLoader.MapScenes lists.
            LevelScene.Register();
            MapPopups.Register();
            MapScene.Register();
            CharacterPopups.Register();
            CorridorScene.Register();
            ShopPopups.Register();
        }

        public static T Add<T>(string name, Transform parent) where T : Component
        {
            // Makes a plain GameObject with T and no RectTransform, unlike AddUI.
            return Child(name, parent).AddComponent<T>();
        }

        public static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            // A null parent leaves the object at the scene's root, as the start screen and the
            // loader use. With false, SetParent keeps the new object's zero local position,
            // rotation and unit scale instead of its world placement.
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>
        /// A UI button that calls the handler when tapped.
        /// </summary>
        public static Button AddButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            Button button = AddUI<Button>(name, parent);
            button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>
        /// A UI object with a RectTransform of the given size.
        /// </summary>
        public static T AddUI<T>(string name, Transform parent, float width = 100f, float height = 100f) where T : Component
        {
            GameObject go = Child(name, parent);
            // The RectTransform is added before T, so a UI component such as Image or Button finds
            // it already there. The size defaults to 100 by 100.
            go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The first scene: the context view, the start's definitions, the start screen's canvas
        /// and the scene loader.
        /// </summary>
        private static void BuildStart()
        {
            // Start and UploadConfig each make their own Context with GameContextView.
            new GameObject("Context").AddComponent<GameContextView>();
            new GameObject("LoadingDefinitions").AddComponent<LoadingDefinitions>();
            BuildStartScreen();
            BuildLevelLoader();
        }

        /// <summary>
        /// The developers' scene that uploads the configs to the game's server: the context view
        /// and the config upload view.
        /// </summary>
        private static void BuildUploadConfig()
        {
            new GameObject("Context").AddComponent<GameContextView>();
            new GameObject("UploadConfig").AddComponent<GarfieldUploadConfig>();
        }

        private static void BuildStartScreen()
        {
            StartingLoader loader = Add<StartingLoader>("CanvasTapToPlay", null);
            Transform canvas = loader.transform;
            // The tip and the loading bar start hidden, and the fill starts 0 wide and 40 high.
            loader.loadingTip = AddUI<Text>("LoadingTip", canvas);
            loader.loadingTip.gameObject.SetActive(false);
            loader.loadingBar = Child("LoadingBar", canvas);
            loader.loadingBar.SetActive(false);
            loader.loadingFill = AddUI<Image>("LoadingFill", loader.loadingBar.transform, 0f, 40f);
            loader.fbButton = Add<Button>("FbButton", canvas).gameObject;
            Button sound = Add<Button>("SoundButton", canvas);
            Add<Image>("Icon", sound.transform).sprite = Resources.Load<Sprite>("musicOn");
            loader.soundButton = sound.gameObject;

            loader.tapToPlayButton = Add<Button>("TapToPlayButton", canvas);
            // The lambda captures loader, so a tap loads Corridor through this same
            // StartingLoader.
            loader.tapToPlayButton.onClick.AddListener(() => loader.OnClickHandlerLoadLevel("Corridor"));
            loader.tapToPlayButton.gameObject.SetActive(false);

            // The under-age screen holds the picker and its OK button, and it starts hidden.
            ModalUnderAgeScreenPopup gate = Add<ModalUnderAgeScreenPopup>("UnderAgeScreen", canvas);
            loader.underAgeScreen = gate.gameObject;
            BuildAgePicker(gate.transform);
            Add<Button>("OkButton", gate.transform).onClick.AddListener(gate.OnClickAgeOkButton);
            gate.gameObject.SetActive(false);
        }

        /// <summary>
        /// The age picker: rows of 100 stacked in the list, which starts at its middle row; the
        /// anchors report the rows at the top, centre and bottom of the window.
        /// </summary>
        private static void BuildAgePicker(Transform parent)
        {
            ModalUnderAgeScrollControl picker = Add<ModalUnderAgeScrollControl>("AgePicker", parent);
            picker.scrollView = AddUI<ScrollRect>("ScrollView", picker.transform, 300f, 300f);
            // The list of rows is 20100 high inside a 300 by 300 window. It is moved up 10180 and
            // padded 180 at its top by its layout group.
            picker.ParentAnch = AddUI<RectTransform>("Years", picker.scrollView.transform, 300f, 20100f);
            picker.ParentAnch.localPosition = new Vector3(0f, 10180f, 0f);
            picker.ParentAnch.gameObject.AddComponent<VerticalLayoutGroup>().padding.top = 180;
            picker.scrollView.content = picker.ParentAnch;

            // The row template, 300 by 100, sits beside the list, not in it; its text child is
            // named YearNumberText.
            GameObject row = AddUI<RectTransform>("YearTemplate", picker.transform, 300f, 100f).gameObject;
            AddUI<Text>("YearNumberText", row.transform);
            picker.ItemTamplateYear = row;

            // Anchors are 100 apart, one row. The 300-high window spans -150 to 150, so UP at 100
            // falls in the top row (50 to 150), CENTAR at 0 in the middle row (-50 to 50), and
            // DOWN at -100 in the bottom row (-150 to -50). They read ParentAnch, so they must be
            // made after it.
            picker.UpAnch = Anchor("UpAnch", picker, ModalUnderAgeRowDetector.Anchor.UP, 100f);
            picker.CentarAnch = Anchor("CentarAnch", picker, ModalUnderAgeRowDetector.Anchor.CENTAR, 0f);
            picker.DownAnch = Anchor("DownAnch", picker, ModalUnderAgeRowDetector.Anchor.DOWN, -100f);
            picker.ArrowUpButton = Add<Button>("ArrowUp", picker.transform).gameObject;
            picker.ArrowUpButton.GetComponent<Button>().onClick.AddListener(picker.OnClickArrowUP);
            picker.ArrowDownButton = Add<Button>("ArrowDown", picker.transform).gameObject;
            picker.ArrowDownButton.GetComponent<Button>().onClick.AddListener(picker.OnClickArrowDOWN);
        }

        private static RectTransform Anchor(string name, ModalUnderAgeScrollControl picker, ModalUnderAgeRowDetector.Anchor anchor, float y)
        {
            // Each detector gets the list of rows and its y inside the picker. The cast holds
            // because AddUI gave it a RectTransform.
            ModalUnderAgeRowDetector detector = AddUI<ModalUnderAgeRowDetector>(name, picker.transform);
            detector.anchor = anchor;
            detector.rows = picker.ParentAnch;
            detector.transform.localPosition = new Vector3(0f, y, 0f);
            return (RectTransform)detector.transform;
        }

        private static void BuildLevelLoader()
        {
            LevelLoader loader = Add<LevelLoader>("LevelLoader", null);
            // Each list names the scenes that go together for one place; every name is registered
            // with Engine.
            loader.MaskedScenes = new List<string> { "Load" };
            loader.CorridorScenes = new List<string> { "Corridor", "CorridorUI" };
            loader.MapScenes = new List<string> { "Map", "MapUI" };
            loader.LevelScenes = new List<string> { "Game", "GameUI" };
            loader.ActiveModals = new List<AppModalView>();
            loader.loadingPanel = Child("LoadingPanel", loader.transform).transform;
            // The panel starts hidden, and LoadingAmount starts 0 wide and 40 high.
            loader.loadingPanel.gameObject.SetActive(false);
            loader.tipPanel = AddUI<RectTransform>("TipPanel", loader.loadingPanel);
            loader.tip = AddUI<Text>("Tip", loader.tipPanel);
            loader.progress = AddUI<Text>("Progress", loader.loadingPanel);
            loader.loadingLabel = AddUI<Text>("LoadingLabel", loader.loadingPanel);
            loader.loadingBar = Child("LoadingBar", loader.loadingPanel);
            loader.loadingAmountImage = AddUI<Image>("LoadingAmount", loader.loadingBar.transform, 0f, 40f);
        }

        /// <summary>
        /// The tap-to-play screen: its controller, the privacy settings button, and the character
        /// choice panel that nothing in the game opens.
        /// </summary>
        private static void BuildTapToPlay()
        {
            PrivacySettingsCanvas privacy = Add<PrivacySettingsCanvas>("PrivacySettingsCanvas", null);
            Button button = Add<Button>("PrivacySettingsButton", privacy.transform);
            // The privacy button calls the canvas's own handler.
            button.onClick.AddListener(privacy.OnClickPrivacySettings);

            TapToPlayController controller = new GameObject("TapToPlay").AddComponent<TapToPlayController>();
            // The controller gets both music sprites, the same musicOn the start screen's sound
            // icon uses.
            controller.musicOn = Resources.Load<Sprite>("musicOn");
            controller.musicOff = Resources.Load<Sprite>("musicOff");

            StartingSelectScreen select = new GameObject("StartingSelectScreen").AddComponent<StartingSelectScreen>();
            select.selectScreen = Child("SelectScreen", select.transform);
            Add<Button>("TomButton", select.selectScreen.transform).onClick.AddListener(select.OnClickHandlerTom);
            Add<Button>("TammyButton", select.selectScreen.transform).onClick.AddListener(select.OnClickHandlerTammy);
            select.selectScreen.SetActive(false);
        }
    }
}
