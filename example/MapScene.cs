/*
 * Registers with Engine a builder for each of the map's two scenes and for each prefab the map and
 * its popups use; each builder adds named GameObjects and components, then wires their fields and
 * button listeners. Scene builders take no arguments, while prefab builders fill the root
 * GameObject they are given. BuildMapUI builds the scroll view and loads the six hills by the same
 * paths Register gave them, then calls BuildHud, which in turn calls BuildTutorial. BuildHud is
 * public so the same HUD can be built with no map; every tap then goes to the UIMap's own handler.
 * Hills are made by BuildHill and AddStation, and each popup by its own small builder whose
 * buttons call the popup component's handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The map: its scene with the back handler; its UI scene with the map's scroll view, its hills
    /// of level buttons, the pin, the HUD and the tutorial's balloon and hands; the popups about
    /// lives (out of lives, asking friends for lives and the notice that they are full), and the dialog shown while the saved game
    /// syncs.
    /// </summary>
    public static class MapScene
    {
        /// <summary>
        /// Two hills to a door, for the corridor's three doors.
        /// </summary>
        private const int Hills = 6;

        /// <summary>
        /// Levels on each hill. It also spaces them HillHeight / LevelsPerHill = 200 units apart,
        /// and it is the one gate index BuildMapUI gives the map.
        /// </summary>
        private const int LevelsPerHill = 10;

        /// <summary>
        /// Used as the hill's RectTransform height, as MapPrefabElement.height, and as the gate's y
        /// at the hill's top.
        /// </summary>
        private const float HillHeight = 2000f;

        public static void Register()
        {
            Engine.RegisterScene("Map", BuildMap);
            Engine.RegisterScene("MapUI", BuildMapUI);
            // Hills 1, 3 and 5 get a gate and hills 2, 4 and 6 do not, so each of the six hills is
            // one of a door's pair.
            for (int i = 1; i <= Hills; i++)
            {
                // Declared inside the loop so each lambda captures its own value. Capturing i
                // itself would leave every builder reading the loop's final value, 7, which is
                // odd, so all six hills would get a gate.
                bool gate = i % 2 == 1;
                Engine.RegisterPrefab("Prefabs/Map/Hill" + i, root => BuildHill(root, gate));
            }
            Engine.RegisterPrefab("Prefabs/Map/StarsEffect", BuildStarsEffect);
            Engine.RegisterPrefab("Prefabs/UnlockGiftBox", BuildUnlockGiftBox);
            // The graduation cap box needs only a RectTransform.
            Engine.RegisterPrefab("Prefabs/GraduatingCapBox", root => root.AddComponent<RectTransform>());
            Engine.RegisterPrefab("Prefabs/Popup/Level/OutOfLivesPopup", BuildOutOfLives);
            Engine.RegisterPrefab("Prefabs/Popup/Map/AskForLivesPopup", BuildAskForLives);
            Engine.RegisterPrefab("UpdatingGameProgress", BuildUpdatingGameProgress);
            Engine.RegisterPrefab("Prefabs/Popup/Map/RewardNotificationPopup", BuildRewardNotification);
            Engine.RegisterPrefab("Prefabs/Popup/Map/SettingsPopup", BuildSettings);
            Engine.RegisterPrefab("Prefabs/Popup/Map/GatesListView", BuildGates);
            Engine.RegisterPrefab("Prefabs/Popup/Map/NotificationMaxEnergyPopup", BuildNotificationMaxEnergy);
        }

        private static void BuildMap()
        {
            // The map scene holds only this back handler; everything visible is built in MapUI.
            new GameObject("MapNativeBackHandler").AddComponent<MapNativeBackHandler>();
        }

        /// <summary>
        /// The map's view and the HUD, built inactive and woken once their references are set.
        /// </summary>
        private static void BuildMapUI()
        {
            GameObject root = new GameObject("MapUI");
            root.SetActive(false);
            root.AddComponent<Canvas>();
            MapUI map = root.AddComponent<MapUI>();
            map.mapCamera = Scenes.Add<Camera>("MapCamera", root.transform);
            map.hudCamera = Scenes.Add<Camera>("HudCamera", root.transform);
            // The map keeps the manager's GameObject, not the DailyRewardManager component.
            map.manager = Scenes.Add<DailyRewardManager>("Manager", root.transform).gameObject;
            root.AddComponent<RateUsManager>();
            root.AddComponent<PromptManager>();

            // The view is 1536 by 2048 and the map inside it is 1536 by 4547, so the content is
            // taller than the view and the ScrollRect can scroll it vertically.
            map.scrollRect = Scenes.AddUI<ScrollRect>("ScrollView", root.transform, 1536f, 2048f);
            map.mapRect = Scenes.AddUI<RectTransform>("Map", map.scrollRect.transform, 1536f, 4547f);
            // Without this the ScrollRect has no content to move.
            map.scrollRect.content = map.mapRect;
            // The hills are placed under this parent later. Here they are only loaded into
            // mapPrefabs, in order Hill1 to Hill6.
            map.mapModelParent = Scenes.Child("Hills", map.mapRect);
            map.mapPrefabs = new List<GameObject>();
            for (int i = 1; i <= Hills; i++)
            {
                map.mapPrefabs.Add(Resources.Load<GameObject>("Prefabs/Map/Hill" + i));
            }
            map.mapPinPointer = Scenes.Child("Pin", map.mapRect);
            // Both characters' pins hang under the one Pin, so moving the pin moves whichever of
            // them is shown.
            map.tomPinPointer = Scenes.Child("Tom", map.mapPinPointer.transform);
            map.tammyPinPointer = Scenes.Child("Tammy", map.mapPinPointer.transform);
            map.starsEffectMapPrefab = Resources.Load<GameObject>("Prefabs/Map/StarsEffect");

            map.starOn = Resources.Load<Sprite>("starOn");
            map.starOff = Resources.Load<Sprite>("starOff");
            map.vanquishedLevelSprite = Resources.Load<Sprite>("levelVanquished");
            map.graduationLevelSprite = Resources.Load<Sprite>("levelGraduation");
            map.currentLevelSprite = Resources.Load<Sprite>("levelCurrent");
            map.disabledLevelSprite = Resources.Load<Sprite>("levelDisabled");
            map.gateSprite = Resources.Load<Sprite>("gate");
            map.gateSpriteUnlocked = Resources.Load<Sprite>("gateUnlocked");
            // Both arrays hold one entry; the gate index is LevelsPerHill, 10.
            map.gateIndexes = new[] { LevelsPerHill };
            map.gateRequirements = new[] { 15 };

            // Passing map makes the HUD route its taps to MapUI and fill the map's HUD fields.
            BuildHud(root.transform, map);
            root.SetActive(true);
        }

        /// <summary>
        /// The HUD of the map, or of the corridor when there is no map: its buttons under UIRoot,
        /// each tap going to the map's handler or else the HUD's own (the yearbook's always to the
        /// HUD's, whose handle shows the HUD again when it closes), the corridor's arrows, and the
        /// tutorial under "TutorialMap".
        /// </summary>
        public static void BuildHud(Transform parent, MapUI map)
        {
            // The HUD object holds both UIMap and TutorialMapUI; the visible buttons live under
            // UIRoot.
            GameObject hud = Scenes.Child("HUD", parent);
            UIMap ui = hud.AddComponent<UIMap>();
            TutorialMapUI tutorial = hud.AddComponent<TutorialMapUI>();
            ui.UIRoot = Scenes.Child("UIRoot", hud.transform);
            Transform root = ui.UIRoot.transform;

            // Two method groups have no common type for the ?: operator, so one side is cast to
            // UnityAction. The choice is made once, here, so a HUD built without a map never calls
            // MapUI.
            Button shop = HudButton("Shop", root, map != null ? map.OnClickHandlerShop : (UnityEngine.Events.UnityAction)ui.OnClickHandlerShop);
            Button me = HudButton("Me", root, map != null ? map.OnClickHandlerGarfield : (UnityEngine.Events.UnityAction)ui.OnClickHandlerGarfield);
            ui.meButtonIcone = Scenes.AddUI<Image>("Icon", me.transform);
            ui.tom = Resources.Load<Sprite>("iconTom");
            ui.tammy = Resources.Load<Sprite>("iconTammy");
            // The yearbook button goes straight under root, without HudButton's holder.
            Button yearbook = Scenes.AddButton("YearbookButton", root, ui.OnClickHandlerYearBook);
            ui.LeftCorridorArrowButton = Scenes.AddButton("LeftCorridorArrowButton", root, ui.OnClickHandlerLeftCorridorArrow);
            ui.RightCorridorArrowButton = Scenes.AddButton("RightCorridorArrowButton", root, ui.OnClickHandlerRightCorridorArrow);
            // hasParent is true exactly for the buttons made by HudButton, whose parent is the
            // holder that also carries the CallToActionMark.
            ui.hudButtons = new List<UIMap.UIMapButtonPair>
            {
                Pair(UIMap.UIMapButtons.SHOP, shop, true),
                Pair(UIMap.UIMapButtons.CHARACTER_SELECTION, me, true),
                Pair(UIMap.UIMapButtons.YEARBOOK, yearbook, false)
            };

            GameObject energy = Scenes.AddUI<RectTransform>("Energy", root).gameObject;
            Transform settings = Scenes.AddUI<RectTransform>("SettingsAndMessage", root);
            // Message and settings are grouped under SettingsAndMessage, which the map keeps as
            // settingsAndMessageParent.
            tutorial.MessageButton = Scenes.AddButton("MessageButton", settings, map != null ? map.OnClickHandlerMessage : (UnityEngine.Events.UnityAction)ui.OnClickHandlerMessage).gameObject;
            tutorial.SettingsButton = Scenes.AddButton("SettingsButton", settings, map != null ? map.OnClickHandlerSettings : (UnityEngine.Events.UnityAction)ui.OnClickHandlerSettings).gameObject;
            tutorial.EventButton = Scenes.AddButton("EventButton", root, map != null ? map.OnClickHandlerEvents : (UnityEngine.Events.UnityAction)ui.OnClickHandlerEvents).gameObject;
            // The daily reward button gets no listener here.
            tutorial.DailyRewardButton = Scenes.AddUI<Button>("DailyRewardButton", root).gameObject;
            tutorial.EnergyObject = energy;
            tutorial.MeButton = me.gameObject;
            tutorial.ShopButton = shop.gameObject;
            // Stays null without a map, so BuildTutorial skips the corridor's holder.
            Button corridor = null;
            if (map != null)
            {
                // On the map the corridor arrows are hidden and GoToCorridorButton is added
                // instead. Without a map, the arrows stay active.
                ui.LeftCorridorArrowButton.gameObject.SetActive(false);
                ui.RightCorridorArrowButton.gameObject.SetActive(false);
                corridor = Scenes.AddButton("GoToCorridorButton", root, map.OnClickHandlerBackOnCorridor);
                tutorial.GoToCorridorButton = corridor.gameObject;
                map.hud = hud;
                map.tutorialMap = tutorial;
                map.meButtonIcone = ui.meButtonIcone;
                map.tom = ui.tom;
                map.tammy = ui.tammy;
                // Copies the three pairs, adds the corridor pair, then points ui at the same list.
                // Map and ui then share one list of four, and ui's first list is dropped.
                map.hudButtons = new List<UIMap.UIMapButtonPair>(ui.hudButtons);
                map.hudButtons.Add(Pair(UIMap.UIMapButtons.HOME_GO_TO_CORRIDOR, corridor, false));
                ui.hudButtons = map.hudButtons;
                map.energy = energy;
                map.energyHudAnimator = energy.AddComponent<Animator>();
                map.settingsAndMessageParent = settings.gameObject;
                // The daily video button exists only on the map.
                map.getMoneyButton = Scenes.AddButton("DailyVideoButton", root, map.OnClickHandlerWatchRewardVideo).gameObject;
            }

            // Runs last so the shop, me and corridor buttons already exist to host the tutorial's
            // holders.
            BuildTutorial(root, tutorial, shop, me, corridor);
        }

        /// <summary>
        /// Wraps the button in a holder named after it, next to a CallToActionMark that starts
        /// hidden. For example, "Shop" gives Shop/CallToActionMark and Shop/ShopButton.
        /// </summary>
        private static Button HudButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            Transform holder = Scenes.AddUI<RectTransform>(name, parent);
            Scenes.Child("CallToActionMark", holder).SetActive(false);
            return Scenes.AddButton(name + "Button", holder, onClick);
        }

        private static UIMap.UIMapButtonPair Pair(UIMap.UIMapButtons value, Button button, bool hasParent)
        {
            // Short form for one UIMapButtonPair.
            return new UIMap.UIMapButtonPair { enumValue = value, button = button, hasParent = hasParent };
        }

        /// <summary>
        /// The balloon with Tom's head, the dark overlay, the hand and arrows that pulse, and the
        /// holders that the balloon and the hand are placed on.
        /// </summary>
        private static void BuildTutorial(Transform parent, TutorialMapUI tutorial, Button shop, Button me, Button corridor)
        {
            // Added after the HUD's buttons, so as a later sibling under UIRoot it is drawn over
            // them.
            Transform t = Scenes.AddUI<RectTransform>("TutorialMap", parent);
            tutorial.tutorialDarkOverlay = Scenes.AddUI<Image>("DarkOverlay", t).gameObject;
            tutorial.tutorialDarkOverlay.SetActive(false);
            tutorial.headAndBaloon = Scenes.AddUI<RectTransform>("HeadAndBaloon", t);
            tutorial.TutorialMapAnimator = tutorial.headAndBaloon.gameObject.AddComponent<Animator>();
            tutorial.TutorialTomAnimator = Scenes.Add<Animator>("TomHead", tutorial.headAndBaloon);
            tutorial.tutorialBaloon = Scenes.AddUI<TutorialBaloon>("Baloon", tutorial.headAndBaloon, 400f, 210f);
            tutorial.baloonText = Scenes.AddUI<Text>("Text", tutorial.tutorialBaloon.transform, 380f, 210f);
            // The tutorial and the balloon share one Text, 380 wide inside the 400-wide balloon.
            tutorial.tutorialBaloon.baloonText = tutorial.baloonText;
            tutorial.RemovePopupButton = Scenes.AddButton("RemovePopupButton", t, tutorial.OnClickHandlerRemovePopup).gameObject;
            tutorial.RemovePopupButton.SetActive(false);

            // Each Pulsar is stored by its GameObject. The list below fetches the Pulsars back, in
            // the order hand, shop, events, lives.
            tutorial.tutorialHand = Scenes.Add<Pulsar>("TutorialHand", t).gameObject;
            tutorial.tutorialArrowShop = Scenes.Add<Pulsar>("TutorialArrowShop", t).gameObject;
            tutorial.tutorialArrowEvents = Scenes.Add<Pulsar>("TutorialArrowEvents", t).gameObject;
            tutorial.tutorialArrowLifes = Scenes.Add<Pulsar>("TutorialArrowLifes", t).gameObject;
            tutorial.allTutorialosArrows = new List<Pulsar>
            {
                tutorial.tutorialHand.GetComponent<Pulsar>(),
                tutorial.tutorialArrowShop.GetComponent<Pulsar>(),
                tutorial.tutorialArrowEvents.GetComponent<Pulsar>(),
                tutorial.tutorialArrowLifes.GetComponent<Pulsar>()
            };

            // The holders are children of the buttons, so whatever is placed on a holder sits with
            // its button.
            tutorial.shopTutorialPosHolder = Scenes.Child("ShopTutorialPosHolder", shop.transform);
            tutorial.characterSelTutorialPosHolder = Scenes.Child("CharacterSelTutorialPosHolder", me.transform);
            if (corridor != null)
            {
                tutorial.goToCorridorTutorialPosHolder = Scenes.Child("GoToCorridorTutorialPosHolder", corridor.transform);
            }
            // The order here fixes their order in tutorialPostionHolders: centre point, corridor's
            // first, lives on the map.
            foreach (string holder in new[] { "CenterPointTutorialPosHolder", "CorridorFirstTutorialPosHolder", "LivesOnMapTutorialPosHolder" })
            {
                tutorial.tutorialPostionHolders.Add(Scenes.Child(holder, t).transform);
            }
        }

        /// <summary>
        /// A hill: its levels stacked up its height, each a button that asks the map for its
        /// popup, the gate at its top on a door's first hill, and the text that shows above the
        /// map's last level once it is won.
        /// </summary>
        private static void BuildHill(GameObject root, bool hasGate)
        {
            // Each hill is 1536 wide, the map's width, and HillHeight tall.
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(1536f, HillHeight);
            MapPrefabElement hill = root.AddComponent<MapPrefabElement>();
            hill.height = HillHeight;
            for (int i = 0; i < LevelsPerHill; i++)
            {
                // Levels alternate left and right of centre and rise 200 each time: Level1 at
                // (-300, 0), Level2 at (300, 200), up to Level10 at (300, 1800).
                LevelStation station = AddStation("Level" + (i + 1), root.transform, new Vector3((i % 2 == 0 ? -300f : 300f), i * HillHeight / LevelsPerHill, 0f));
                station.stars = Scenes.Child("Stars", station.transform);
                station.star1 = Scenes.AddUI<Image>("Star1", station.stars.transform);
                station.star2 = Scenes.AddUI<Image>("Star2", station.stars.transform);
                station.star3 = Scenes.AddUI<Image>("Star3", station.stars.transform);
                station.threeStarLights = Scenes.Child("ThreeStarLights", station.transform);
                station.unlockGiftBoxSpawnPoint = Scenes.Child("GiftBoxSpawnPoint", station.transform);
                hill.levels.Add(station);
            }
            if (hasGate)
            {
                // The gate sits at (0, 2000), the hill's top edge, above Level10 at 1800.
                hill.gates.Add(AddStation("Gate", root.transform, new Vector3(0f, HillHeight, 0f)));
            }
            Scenes.AddUI<Text>("MoreLevelsText", root.transform).gameObject.SetActive(false);
        }

        /// <summary>
        /// A level's or gate's button at its place on its hill, whose tap goes to the station.
        /// </summary>
        private static LevelStation AddStation(string name, Transform hill, Vector3 position)
        {
            // Each station is 150 by 150. Its Button takes the Image on the same object as its
            // image.
            LevelStation station = Scenes.AddUI<LevelStation>(name, hill, 150f, 150f);
            station.transform.localPosition = position;
            station.button = station.gameObject.AddComponent<Button>();
            station.button.image = station.gameObject.AddComponent<Image>();
            station.button.onClick.AddListener(station.OnClickHandler);
            station.buttonText = Scenes.AddUI<Text>("Text", station.transform);
            return station;
        }

        /// <summary>
        /// The stars' particles over a won level, one for each count of stars.
        /// </summary>
        private static void BuildStarsEffect(GameObject root)
        {
            // Star1 to Star3 all start inactive.
            for (int i = 1; i <= 3; i++)
            {
                Scenes.Add<ParticleSystem>("Star" + i, root.transform).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The gift box on a level: a button, with the glow that shows on the current level's box.
        /// </summary>
        private static void BuildUnlockGiftBox(GameObject root)
        {
            root.AddComponent<RectTransform>();
            // The Button gets no listener here.
            root.AddComponent<Button>();
            Scenes.Child("Glow", root.transform).SetActive(false);
        }

        private static void BuildOutOfLives(GameObject root)
        {
            // The cost text sits inside the refill button, and the ask-for-lives button is kept as
            // fbButton.
            root.AddComponent<Animator>();
            ModalPopupOutOfLives popup = root.AddComponent<ModalPopupOutOfLives>();
            popup.timerCounter = Scenes.AddUI<Text>("TimerCounter", root.transform);
            Button refill = Scenes.AddButton("RefillButton", root.transform, popup.OnClickHandlerRefillEnergyForHardCurrency);
            popup.refillHardCurrencyText = Scenes.AddUI<Text>("Cost", refill.transform);
            popup.fbButton = Scenes.AddButton("AskForLivesButton", root.transform, popup.OnClickHandlerAskForLives);
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }

        private static void BuildUpdatingGameProgress(GameObject root)
        {
            // Only a fixed text, with no component or button.
            Scenes.AddUI<Text>("Text", root.transform).text = "Updating game progress...";
        }

        private static void BuildRewardNotification(GameObject root)
        {
            // The reward, settings, max energy and ask-for-lives popups get only their component
            // and a close button; settings also gets a restore button.
            ModalPopupRewardNotification popup = root.AddComponent<ModalPopupRewardNotification>();
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }

        private static void BuildSettings(GameObject root)
        {
            ModalPopupSettings popup = root.AddComponent<ModalPopupSettings>();
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
            Scenes.AddButton("RestoreButton", root.transform, popup.OnClickHandlerRestore);
        }

        private static void BuildGates(GameObject root)
        {
            GatesListView popup = root.AddComponent<GatesListView>();
            // The star count text, then the cost text placed inside the unlock button.
            popup.starsText = Scenes.AddUI<Text>("Stars", root.transform);
            Button unlock = Scenes.AddButton("UnlockButton", root.transform, popup.OnClickHandlerUnlock);
            popup.costText = Scenes.AddUI<Text>("Cost", unlock.transform);
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }

        private static void BuildNotificationMaxEnergy(GameObject root)
        {
            ModalPopupNotificationMaxEnergy popup = root.AddComponent<ModalPopupNotificationMaxEnergy>();
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }

        private static void BuildAskForLives(GameObject root)
        {
            ModalPopupAskForLives popup = root.AddComponent<ModalPopupAskForLives>();
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }
    }
}
