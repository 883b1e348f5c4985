/*
 * Registers the level's two scenes and the prefabs the game builds the classroom from. It then
 * calls the other level classes' Register methods. BuildGame makes the Game object with its
 * power-up manager and navigation, then a canvas. It builds the HUD before the tutorial, because
 * the tutorial finds HUD objects by path under that canvas. Each prefab builder adds its gameplay
 * component to the root, fills the component's fields with named children, and fixes a few local
 * positions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The level: its scene, with the game, the canvas and the tutorial, and the prefabs that the
    /// game builds the classroom from.
    /// </summary>
    public static class LevelScene
    {
        /// <summary>
        /// The locators are added in this order, so index 0 of tutorialPostionLocators is
        /// default_tut_locator. Inserting a name shifts every later index.
        /// </summary>
        private static readonly string[] TutorialLocators =
        {
            "default_tut_locator", "ANGER_STEP_1_tut_locator", "ANGER_STEP_2_tut_locator", "ANGER_STEP_3_tut_locator",
            "BEAM_1_tut_locator", "BEAM_2_tut_locator", "BEAM_3_tut_locator", "NO_FOOD_STEP_1_tut_locator",
            "POWERUP_ODIE_STEP_1_tut_locator", "POWERUP_STEP_1_tut_locator", "REMINDER_TIME_BELOW_TUT_LIMIT_tut_locator",
            "STOP_LEAVING_tut_locator", "SUMMON_TOM_STEP_1_tut_locator", "SUMMON_TOM_STEP_2_tut_locator", "TIMER_STEP_1_tut_locator"
        };

        /// <summary>
        /// The pointers become RectTransforms in this order in tutorialPointersPosHolders.
        /// </summary>
        private static readonly string[] TutorialPointers =
        {
            "ANGER_STEP_3_pointer_locator", "BEAM_1_pointer_locator", "BEAM_2_pointer_locator", "BEAM_3_pointer_locator"
        };

        public static void Register()
        {
            // The level uses two scenes. GameUI only gets the back handler.
            Engine.RegisterScene("Game", BuildGame);
            Engine.RegisterScene("GameUI", BuildGameUI);

            Engine.RegisterPrefab("Prefabs/classroom", BuildRoom);
            Engine.RegisterPrefab("Prefabs/desk", BuildTable);
            // The chair and the safe zone share BuildSeat, and only the flag differs. The safe
            // zone also gets its marker plane.
            Engine.RegisterPrefab("Prefabs/chair", root => BuildSeat(root, false));
            Engine.RegisterPrefab("Prefabs/safe_zone", root => BuildSeat(root, true));
            // The plant gets a visual child and no component.
            Engine.RegisterPrefab("Prefabs/plant", root => Scenes.Child("visual", root.transform));
            Engine.RegisterPrefab("Prefabs/student_boy", BuildPatron);
            Engine.RegisterPrefab("Prefabs/student_girl", BuildPatron);
            // These three prefabs get an empty builder, so their roots get nothing added.
            Engine.RegisterPrefab("Prefabs/Checkmark", root => { });
            Engine.RegisterPrefab("Prefabs/XMark", root => { });
            Engine.RegisterPrefab("Prefabs/glow_red_patron_leaving", root => { });
            Engine.RegisterPrefab("Prefabs/hero_male", BuildHero);
            Engine.RegisterPrefab("Prefabs/hero_female", BuildHero);
            // Each outfit gets only an Animator.
            Engine.RegisterPrefab("Prefabs/outfit_studious", root => root.AddComponent<Animator>());
            Engine.RegisterPrefab("Prefabs/outfit_king", root => root.AddComponent<Animator>());
            Engine.RegisterPrefab("Prefabs/outfit_rocker", root => root.AddComponent<Animator>());
            Engine.RegisterPrefab("Prefabs/outfit_princess", root => root.AddComponent<Animator>());
            // The component is added first, then an Animator on the same root is stored in its
            // animator field.
            Engine.RegisterPrefab("Prefabs/Odie", root => root.AddComponent<Odie>().animator = root.AddComponent<Animator>());
            // The HUD, booster and popup prefabs are registered through their own classes after
            // this class's prefabs.
            BeamAndPowerupPrefabs.Register();
            LevelHudAndPopups.Register();
            LevelPopups.Register();
        }

        /// <summary>
        /// The level's scene: the game with its power-ups and navigation, the canvas, the tutorial,
        /// the booster's notification, the summoned friend and the marks of the level's end.
        /// </summary>
        private static void BuildGame()
        {
            GameObject gameObject = new GameObject("Game");
            Game game = gameObject.AddComponent<Game>();
            gameObject.AddComponent<PowerupManager>();
            game.polyNav = gameObject.AddComponent<PolyNav2D>();
            // These three children are made with a null parent and are stored as transforms on the
            // game.
            game.patronLeftXMark = Scenes.Child("PatronLeftXMark", null).transform;
            game.FXendlevelWinHeroMale = Scenes.Child("FXendlevelWinHeroMale", null).transform;
            game.FXendlevelWinHeroFemale = Scenes.Child("FXendlevelWinHeroFemale", null).transform;

            Canvas canvas = new GameObject("Canvas").AddComponent<Canvas>();
            // The HUD must be built before BuildTutorial, whose path lookups would otherwise
            // return null.
            LevelHudAndPopups.BuildHud(canvas.transform);
            BuildTutorial(canvas.transform);
            LevelPopups.BuildBoosterNotification(canvas.transform);
            // The distracting friend is a separate top-level object and is not placed under the
            // canvas.
            BuildFriend();
        }

        private static void BuildGameUI()
        {
            new GameObject("LevelNativeBackHandler").AddComponent<LevelNativeBackHandler>();
        }

        private static void BuildTutorial(Transform canvas)
        {
            TutorialLevel tutorial = Scenes.Add<TutorialLevel>("Tutorial", canvas);
            Transform t = tutorial.transform;
            tutorial.headAndBaloon = Scenes.Child("HeadAndBaloon", t).transform;
            tutorial.tutorialBaloon = Scenes.AddUI<TutorialBaloon>("Baloon", tutorial.headAndBaloon, 400f, 210f);
            tutorial.baloonText = Scenes.AddUI<Text>("BaloonText", tutorial.tutorialBaloon.transform, 400f, 210f);
            // The tutorial and its balloon both reference the same Text.
            tutorial.tutorialBaloon.baloonText = tutorial.baloonText;
            tutorial.tomHead = Scenes.Child("TomHead", tutorial.headAndBaloon);
            tutorial.tailCurved = Scenes.Child("TailCurved", tutorial.headAndBaloon);
            tutorial.tailStreight = Scenes.Child("TailStreight", tutorial.headAndBaloon);
            tutorial.secondBaloon = Scenes.Child("SecondBaloon", t).transform;
            tutorial.tutorialHand = Scenes.Add<Pulsar>("TutorialHand", t).transform;
            tutorial.tutorialArrow = Scenes.Add<Pulsar>("TutorialArrow", t).transform;
            // Find returns a Transform, which is cast to RectTransform. If a path is missing the
            // result is null; if the object is not a RectTransform the cast throws.
            tutorial.timerRectTransform = (RectTransform)canvas.Find("Hud/TimerHolder");
            tutorial.hungerBarRectTransform = (RectTransform)canvas.Find("Hud/HungerBarHolder");
            tutorial.summonTomButtonRectTransform = (RectTransform)canvas.Find("Hud/SummonTomButton");
            tutorial.TutorialGameAnimator = t.gameObject.AddComponent<Animator>();
            tutorial.TutorialTomAnimator = tutorial.tomHead.AddComponent<Animator>();
            // The mask covers 1080 by 1920 with alpha 0, so it is invisible. Its button is
            // non-interactable, and the whole mask starts hidden.
            tutorial.overlayMask = Scenes.AddUI<Image>("OverlayMask", t, 1080f, 1920f);
            tutorial.overlayMask.color = new Color(0f, 0f, 0f, 0f);
            Button overlay = tutorial.overlayMask.gameObject.AddComponent<Button>();
            overlay.interactable = false;
            overlay.onClick.AddListener(tutorial.OnClickHandlerOverlay);
            tutorial.overlayMask.gameObject.SetActive(false);
            // Locators are plain child transforms, while pointers are built as UI RectTransforms.
            foreach (string name in TutorialLocators)
            {
                tutorial.tutorialPostionLocators.Add(Scenes.Child(name, t).transform);
            }
            foreach (string name in TutorialPointers)
            {
                tutorial.tutorialPointersPosHolders.Add(Scenes.AddUI<RectTransform>(name, t));
            }
        }

        private static void BuildFriend()
        {
            DistractingFriend friend = new GameObject("DistractingFriend").AddComponent<DistractingFriend>();
            Transform t = friend.transform;
            friend.tomVisuals = Scenes.Child("TomVisuals", t).transform;
            friend.tammyVisuals = Scenes.Child("TammyVisuals", t).transform;
            friend.tomRun = Scenes.Child("TomRun", t).transform;
            friend.tammyRun = Scenes.Child("TammyRun", t).transform;
            // The Animators go on the run children, not on the visuals.
            friend.tomAnimator = friend.tomRun.gameObject.AddComponent<Animator>();
            friend.tammyAnimator = friend.tammyRun.gameObject.AddComponent<Animator>();
        }

        private static void BuildRoom(GameObject root)
        {
            Room room = root.AddComponent<Room>();
            room.openedDoor = Scenes.Child("OpenedDoor", root.transform);
            room.closedDoor = Scenes.Child("ClosedDoor", root.transform);
            room.watcherPosition = Scenes.Child("WatcherPosition", root.transform).transform;
            // The watcher stands 6 units up in the room's local space.
            room.watcherPosition.localPosition = new Vector3(0f, 6f, 0f);
            room.principalPosition = Scenes.Child("PrincipalPosition", root.transform).transform;
            room.disgustingFood = Scenes.Child("DisgustingFood", root.transform);
        }

        private static void BuildTable(GameObject root)
        {
            Table table = root.AddComponent<Table>();
            table.visual = Scenes.Child("visual", root.transform).transform;
            // The table has a single z-offset marker.
            table.zOffsetMarkers = new List<Transform> { Scenes.Child("Marker", root.transform).transform };
        }

        /// <summary>
        /// A seat: where its student sits, and the spot from which the hero cheats. The safe zone
        /// is the hero's own seat.
        /// </summary>
        private static void BuildSeat(GameObject root, bool safeZone)
        {
            Seat seat = root.AddComponent<Seat>();
            seat.visual = Scenes.Child("visual", root.transform).transform;
            seat.sittingSpot = Scenes.Child("SittingSpot", root.transform).transform;
            seat.standupSpot = Scenes.Child("StandupSpot", root.transform).transform;
            // The standup spot is 1 unit below the seat, and the hot spot is at (0.8, -0.5).
            seat.standupSpot.localPosition = new Vector3(0f, -1f, 0f);
            Transform hotSpot = Scenes.Child("HotSpot", root.transform).transform;
            hotSpot.localPosition = new Vector3(0.8f, -0.5f, 0f);
            seat.hotSpots = new List<Transform> { hotSpot };
            if (safeZone)
            {
                // The marker plane is kept in no field; only its presence tells a safe zone apart.
                Scenes.Child("SafeZoneMarkerPlane", root.transform);
            }
        }

        private static void BuildPatron(GameObject root)
        {
            Patron patron = root.AddComponent<Patron>();
            // Both the boy and the girl student prefabs get only a Patron and its visual.
            patron.visual = Scenes.Child("visual", root.transform).transform;
        }

        private static void BuildHero(GameObject root)
        {
            Hero hero = root.AddComponent<Hero>();
            hero.visual = Scenes.Child("visual", root.transform).transform;
            hero.defaultHero = Scenes.Child("Default", hero.visual);
            // The hero's Animator is on the Default child. The Outfit child next to it is kept in
            // no field.
            hero.heroAnimator = hero.defaultHero.AddComponent<Animator>();
            Scenes.Child("Outfit", hero.visual);
        }
    }
}
