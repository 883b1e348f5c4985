/*
 * Runs the in-level pause popup, with resume, quit and toggles for the Music and Main sound
 * layers. Choosing resume or quit only fires the "AnimationOut" trigger and records a
 * ReasonForClose. The action itself happens when the out-finished signal arrives: that closes the
 * AppModalView and then either opens the big countdown popup or leaves the level for the map.
 * Buttons become interactable when the in animation finishes and non-interactable when the out
 * animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ModalPopupPausePanel : BaseModalView, IBackButtonListener
{
    public enum ReasonForClose { NONE, RESUME, QUIT }

    #region UiComponents
    public Sprite musicOn;
    public Sprite musicOff;
    public Sprite soundOn;
    public Sprite soundOff;
    public Sprite normalBlueButton;
    public Sprite darkBlueButton;
    public Image musicButtonIcon;
    public Image soundButtonIcon;
    public Image musicButtonBg;
    public Image soundButtonBg;
    public GameObject tomPauseImage;
    public GameObject tammyPauseImage;

    private Animator animator;
    /// <summary>
    /// Read only in OnPausePanelAnimationOutFinished. It stays NONE until a resume or quit click,
    /// and with NONE the popup simply closes with no follow-up.
    /// </summary>
    private ReasonForClose reasonForClose = ReasonForClose.NONE;

    #endregion

    #region Injected Properties

    [Inject]
    public PausePanelAnimationInFinished pausePanelAnimationInFinished { get; set; }
    [Inject]
    public PausePanelAnimationOutFinished pausePanelAnimationOutFinished { get; set; }
    [Inject]
    public GoToMap goToMap { get; set; }
    [Inject]
    public PausePanelModalStarted pausePanelModalStarted { get; set; }
    [Inject]
    public BigCountdownModalStarted bigCountdownModalStarted { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public QuitAppModalOpen quitAppModalOpen { get; set; }
    [Inject]
    public QuitAppModalStarted quitAppModalStarted { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    #endregion

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();
        pausePanelModalStarted.AddListener(OnPausePanelModalStarted);
    }

    protected override void Start()
    {
        base.Start();
        pausePanelAnimationInFinished.AddListener(OnPausePanelAnimationInFinished);
        pausePanelAnimationOutFinished.AddListener(OnPausePanelAnimationOutFinished);
    }

    public void OnDestroy ()
    {
        pausePanelAnimationInFinished.RemoveListener(OnPausePanelAnimationInFinished);
        pausePanelAnimationOutFinished.RemoveListener(OnPausePanelAnimationOutFinished);
        pausePanelModalStarted.RemoveListener(OnPausePanelModalStarted);
    }
    #endregion

    #region Helper Methods

    /// <summary>
    /// Checks only the Transforms that GetChildren returns, and only for a Button on each child
    /// itself; children without a Button are skipped.
    /// </summary>
    private void EnablingAllButtonsOnPanel(GameObject panel, bool enable)
    {
        foreach (Transform child in panel.transform.GetChildren())
        {
            if (child.gameObject.GetComponent<Button>() != null)
            {
                child.gameObject.GetComponent<Button>().interactable = enable;
            }
        }
    }
    #endregion
    #region BackButton
    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    /// <summary>
    /// The back key acts exactly like pressing resume, tap sound included.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        OnClickHandlerResume();
        return true;
    }
    #endregion
    #region UIEvents

    /// <summary>
    /// Both clicks only set the trigger and the reason, and nothing closes until the out-finished
    /// signal fires. A second click before then overwrites the reason.
    /// </summary>
    public void OnClickHandlerResume()
    {
        animator.SetTrigger("AnimationOut");
        reasonForClose = ReasonForClose.RESUME;
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
    }

    public void OnClickHandlerQuit()
    {
        animator.SetTrigger("AnimationOut");
        reasonForClose = ReasonForClose.QUIT;
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
    }

    public void OnClickHandlerToggleMusic()
    {
        // The tap plays on the Main layer before the mute state changes, so toggling Music does
        // not affect it.
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
        if (soundManager.IsLayerMuted(SoundLayer.Music))
        {
            soundManager.UnMuteSoundLayer(SoundLayer.Music);
        }
        else
        {
            soundManager.MuteSoundLayer(SoundLayer.Music);
        }
        UpdateMusicButtonVisual();
    }

    /// <summary>
    /// A dark-blue background with the "off" icon marks a muted layer. SetNativeSize resizes the
    /// icon to fit its new sprite.
    /// </summary>
    public void UpdateMusicButtonVisual()
    {
        if (soundManager.IsLayerMuted(SoundLayer.Music))
        {
            musicButtonBg.sprite = darkBlueButton;
            musicButtonIcon.sprite = musicOff;
            musicButtonIcon.SetNativeSize();
        }
        else
        {
            musicButtonBg.sprite = normalBlueButton;
            musicButtonIcon.sprite = musicOn;
        }
        musicButtonIcon.SetNativeSize();
    }

    public void OnClickHandlerToggleSound()
    {
        // The tap plays before the Main layer's mute state flips, so it follows the state from
        // before the click.
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
        if (soundManager.IsLayerMuted(SoundLayer.Main))
        {
            soundManager.UnMuteSoundLayer(SoundLayer.Main);
        }
        else
        {
            soundManager.MuteSoundLayer(SoundLayer.Main);
        }
        UpdateSoundButtonVisual();
    }

    public void UpdateSoundButtonVisual()
    {
        if (soundManager.IsLayerMuted(SoundLayer.Main))
        {
            soundButtonBg.sprite = darkBlueButton;
            soundButtonIcon.sprite = soundOff;
        }
        else
        {
            soundButtonBg.sprite = normalBlueButton;
            soundButtonIcon.sprite = soundOn;
        }
        soundButtonIcon.SetNativeSize();
    }

    #endregion

    #region Callback signals methods

    private void OnPausePanelModalStarted()
    {
        if (animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }

        animator.SetTrigger("AnimationIn");

        // Shows the portrait that matches selectedCheater; when it is neither TOM nor TAMMY, both
        // portraits are hidden.
        tomPauseImage.SetActive(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM);
        tammyPauseImage.SetActive(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY);

        // Refreshed on every open, so the buttons match the current mute state rather than
        // whatever was last drawn.
        UpdateMusicButtonVisual();
        UpdateSoundButtonVisual();
    }

    private void OnPausePanelAnimationInFinished()
    {
        EnablingAllButtonsOnPanel(gameObject, true);
    }

    private void OnPausePanelAnimationOutFinished()
    {
        EnablingAllButtonsOnPanel(gameObject, false);
        gameObject.GetComponent<AppModalView>().Close();

        if (reasonForClose == ReasonForClose.RESUME)
        {
            // Resume opens the big countdown as a masked modal and dispatches its start with 0
            // after adding it, because the started signal needs the new popup in place.
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/BigCountdown", IModalMaskType.Masked), true, false);
            bigCountdownModalStarted.Dispatch(0);
        }
        else if (reasonForClose == ReasonForClose.QUIT)
        {
            // Quitting costs energy and is reported before goToMap is dispatched with QUIT.
            Game.game.ReduceEnergy();
            Game.game.ReportQuitToAnalytics();
            goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.QUIT);
        }
    }

    #endregion    
}
