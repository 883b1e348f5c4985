/*
 * Registers the revive popup's builder and builds the level's HUD directly under a given canvas.
 * BuildHud is not a prefab builder: LevelScene's BuildGame calls it before it builds the tutorial.
 * The tutorial then looks up TimerHolder, HungerBarHolder and SummonTomButton under Hud by path,
 * so these names and the HUD's own name must stay as they are.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The level's HUD, inside the level's canvas, and the prefabs of the level's popups.
    /// </summary>
    public static class LevelHudAndPopups
    {
        public static void Register()
        {
            Engine.RegisterPrefab("Prefabs/Popup/Level/ReviveScreen", BuildRevive);
        }

        /// <summary>
        /// The HUD: timer, score and stars, hunger bar, angry students, coins, the briefing's
        /// objective, and the pause and Summon Tom buttons.
        /// </summary>
        public static void BuildHud(Transform canvas)
        {
            LevelHud hud = Scenes.Add<LevelHud>("Hud", canvas);
            Transform t = hud.transform;
            // The timer text sits inside a 200 by 80 TimerHolder. The tutorial points at the
            // holder, not at the text.
            hud.timerText = Scenes.AddUI<Text>("TimerText", Scenes.AddUI<RectTransform>("TimerHolder", t, 200f, 80f));
            hud.scoreText = Scenes.AddUI<Text>("ScoreText", t);
            hud.scoreText.text = "0";
            // The stars are added hidden and in order, so index 0 of hud.stars is Star1. hud.stars
            // must already be a list, because this code only adds to it.
            foreach (string name in new[] { "Star1", "Star2", "Star3" })
            {
                GameObject star = Scenes.AddUI<Image>(name, t).gameObject;
                star.SetActive(false);
                hud.stars.Add(star);
            }
            hud.hungerBar = Scenes.AddUI<RectTransform>("HungerBarHolder", t, 300f, 60f).gameObject;
            hud.hungerBarFill = Scenes.AddUI<Image>("HungerBarFill", hud.hungerBar.transform, 300f, 60f);
            // The Filled type lets the bar be driven by its fillAmount. The fill method and the
            // starting amount are left at the Image defaults.
            hud.hungerBarFill.type = Image.Type.Filled;
            hud.angryPatrons = Scenes.AddUI<RectTransform>("AngryPatrons", t).gameObject;
            hud.angryPatronsText = Scenes.AddUI<Text>("AngryPatronsText", hud.angryPatrons.transform);
            hud.angryPatronsText.text = "0";
            hud.coinsText = Scenes.AddUI<Text>("CoinsText", t);
            hud.coinsText.text = "0";
            hud.briefing = Scenes.AddUI<RectTransform>("Briefing", t).gameObject;
            hud.objectiveText = Scenes.AddUI<Text>("ObjectiveText", hud.briefing.transform);
            hud.briefing.SetActive(false);
            // The pause and Summon Tom buttons are kept in no field. Their handlers are added as
            // listeners on the HUD component.
            Scenes.AddUI<Button>("PauseButton", t).onClick.AddListener(hud.OnClickHandlerPause);
            Scenes.AddUI<Button>("SummonTomButton", t, 120f, 120f).onClick.AddListener(hud.OnClickHandlerSummonTom);
        }

        private static void BuildRevive(GameObject root)
        {
            ModalPopupRevive revive = root.AddComponent<ModalPopupRevive>();
            revive.reasonText = Scenes.AddUI<Text>("ReasonText", root.transform);
            revive.countdownText = Scenes.AddUI<Text>("CountdownText", root.transform);
            // Neither button is stored. The close button's click goes to the decline handler.
            Scenes.AddUI<Button>("WatchAdButton", root.transform).onClick.AddListener(revive.OnClickHandlerWatchAd);
            Scenes.AddUI<Button>("CloseButton", root.transform).onClick.AddListener(revive.OnClickHandlerDecline);
        }
    }
}
