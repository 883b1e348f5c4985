using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's HUD: the timer, the score and its stars, the hunger bar, the angry students and the
/// coins dropped, filled from the level's signals. It shows the objective during the briefing,
/// has the pause and Summon Tom buttons, and opens the revive screen, the pause panel, the end
/// screen and the quit popup. It listens from Awake, as
/// the game sends the level's time from its Start.
/// </summary>
public class LevelHud : GameView
{
    [Inject]
    public BriefingStarted briefingStarted { get; set; }

    [Inject]
    public BriefingFinished briefingFinished { get; set; }

    [Inject]
    public LevelTimerUpdated levelTimerUpdated { get; set; }

    [Inject]
    public ScoreChanged scoreChanged { get; set; }

    [Inject]
    public StarEarned starEarned { get; set; }

    [Inject]
    public HungerChanged hungerChanged { get; set; }

    [Inject]
    public AngryPatronsNewCount angryPatronsNewCount { get; set; }

    [Inject]
    public LevelDropSoftCurrency levelDropSoftCurrency { get; set; }

    [Inject]
    public ReviveStart reviveStart { get; set; }

    [Inject]
    public PausePanelModalOpen pausePanelModalOpen { get; set; }

    [Inject]
    public PausePanelModalStarted pausePanelModalStarted { get; set; }

    [Inject]
    public LevelTogglePause levelTogglePause { get; set; }

    [Inject]
    public ShowEndScreen showEndScreen { get; set; }

    [Inject]
    public EndScreenModalStarted endScreenModalStarted { get; set; }

    [Inject]
    public QuitAppModalOpen quitAppModalOpen { get; set; }

    [Inject]
    public QuitAppModalStarted quitAppModalStarted { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    public Text timerText;
    public Text scoreText;
    public List<GameObject> stars = new List<GameObject>();
    public GameObject hungerBar;
    public Image hungerBarFill;
    public GameObject angryPatrons;
    public Text angryPatronsText;
    public Text coinsText;
    public GameObject briefing;
    public Text objectiveText;
    public float briefingDuration = 2f;

    private int starsLit;
    private int coins;

    protected override void Awake()
    {
        base.Awake();
        briefingStarted.AddListener(OnBriefingStarted);
        levelTimerUpdated.AddListener(OnLevelTimerUpdated);
        scoreChanged.AddListener(OnScoreChanged);
        starEarned.AddListener(OnStarEarned);
        hungerChanged.AddListener(OnHungerChanged);
        angryPatronsNewCount.AddListener(OnAngryPatronsNewCount);
        levelDropSoftCurrency.AddListener(OnLevelDropSoftCurrency);
        reviveStart.AddListener(OnReviveStart);
        pausePanelModalOpen.AddListener(OnPausePanelModalOpen);
        showEndScreen.AddListener(OnShowEndScreen);
        quitAppModalOpen.AddListener(OnQuitAppModalOpen);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        briefingStarted.RemoveListener(OnBriefingStarted);
        levelTimerUpdated.RemoveListener(OnLevelTimerUpdated);
        scoreChanged.RemoveListener(OnScoreChanged);
        starEarned.RemoveListener(OnStarEarned);
        hungerChanged.RemoveListener(OnHungerChanged);
        angryPatronsNewCount.RemoveListener(OnAngryPatronsNewCount);
        levelDropSoftCurrency.RemoveListener(OnLevelDropSoftCurrency);
        reviveStart.RemoveListener(OnReviveStart);
        pausePanelModalOpen.RemoveListener(OnPausePanelModalOpen);
        showEndScreen.RemoveListener(OnShowEndScreen);
        quitAppModalOpen.RemoveListener(OnQuitAppModalOpen);
    }

    /// <summary>
    /// Shows the level's objective for a while, with the hunger bar only in the hunger modes and
    /// the angry students only in RIOT.
    /// </summary>
    private void OnBriefingStarted()
    {
        GameDefinitions.GameModes gameMode = Game.game.level.gameMode;
        hungerBar.SetActive(gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || gameMode == GameDefinitions.GameModes.EVENT_MODE);
        angryPatrons.SetActive(gameMode == GameDefinitions.GameModes.RIOT);
        objectiveText.text = GameDefinitions.objectives[gameMode];
        briefing.SetActive(true);
        StartCoroutine(FinishBriefing());
    }

    private IEnumerator FinishBriefing()
    {
        yield return new WaitForSeconds(briefingDuration);
        briefing.SetActive(false);
        briefingFinished.Dispatch();
    }

    private void OnLevelTimerUpdated(int seconds)
    {
        timerText.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    private void OnScoreChanged(int score, int maxScore)
    {
        scoreText.text = score.ToString();
    }

    private void OnStarEarned()
    {
        stars[starsLit].SetActive(true);
        starsLit++;
    }

    /// <summary>
    /// In the hunger modes the level's time is the hunger meter.
    /// </summary>
    private void OnHungerChanged(float hunger)
    {
        hungerBarFill.fillAmount = hunger / Game.game.levelTotalTime;
    }

    private void OnAngryPatronsNewCount(int count)
    {
        angryPatronsText.text = count.ToString();
    }

    private void OnLevelDropSoftCurrency(Patron patron, int amount)
    {
        coins += amount;
        coinsText.text = coins.ToString();
    }

    /// <summary>
    /// Opens the revive screen and hands it the reason and the seconds to decide.
    /// </summary>
    private void OnReviveStart(ModalPopupRevive.ReasonForRevive reason, float seconds, bool showCacheButton)
    {
        AppModalHandle handle = new AppModalHandle("Prefabs/Popup/Level/ReviveScreen", IModalMaskType.Masked);
        modalityManager.Add(handle, true, true);
        handle.AppModalView.GetComponent<ModalPopupRevive>().Show(reason, seconds);
    }

    /// <summary>
    /// Pauses the level and opens the pause panel.
    /// </summary>
    private void OnPausePanelModalOpen()
    {
        levelTogglePause.Dispatch(true);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/PausePanel", IModalMaskType.Masked), true, true);
        pausePanelModalStarted.Dispatch();
    }

    private void OnShowEndScreen(Game.LevelEndCause cause)
    {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/EndScreen", IModalMaskType.Masked), true, true);
        endScreenModalStarted.Dispatch(cause);
    }

    /// <summary>
    /// As on the map, the quit popup opens only when no other popup is shown.
    /// </summary>
    private void OnQuitAppModalOpen()
    {
        if (!modalityManager.IsModalPresent)
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/QuitAppPopup", IModalMaskType.Masked), true);
            quitAppModalStarted.Dispatch();
        }
    }

    public void OnClickHandlerPause()
    {
        pausePanelModalOpen.Dispatch();
    }

    public void OnClickHandlerSummonTom()
    {
        Game.game.powerupManager.UseSummonTom();
    }
}
