/*
 * Drives a two-page popup that switches one ScrollRect between a messages page and a prizes page
 * and swaps the matching tab graphics. Opening is signal-driven: the modal-started signal fills
 * both lists through messagesListView, resets to the messages page and fires the "AnimationIn"
 * trigger. Closing by button or back key only fires the "AnimationOut" trigger, and the popup's
 * AppModalView is closed later, when the out-finished signal arrives. The listeners added in Awake
 * and Start are removed together in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ModalPopupMessage : BaseModalView, TabTale.IBackButtonListener
{
    #region Injected Properties

    [Inject]
    public MessagesPopupAnimationInFinished messagesPopupAnimationInFinished { get; set; }
    [Inject]
    public MessagesPopupAnimationOutFinished messagesPopupAnimationOutFinished { get; set; }
    [Inject]
    public MessagesPopupModalStarted messagesPopupModalStarted { get; set; }
    [Inject]
    public TabTale.SoundManager soundManager { get; set; }

    #endregion

    public enum MessagesTabs : int {MESSAGE, PRIZES}
    public ScrollRect scrollRect;
    public RectTransform contentMessage;
    public RectTransform contentPrizes;
    public GameObject tabMessagesEnabled;
    public GameObject tabMessagesDisabled;
    public GameObject tabPrizesEnabled;
    public GameObject tabPrizesDisabled;
    public GameObject checkAll;
    public GameObject sendButton;
    public Animator animator;

    public MessagesListView messagesListView;

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();
        // Subscribed in Awake rather than Start because Unity runs Start later, so a started
        // signal dispatched in the same frame the popup is created still reaches this handler.
        messagesPopupModalStarted.AddListener(OnMessagesPopupModalStarted);
    }

    protected override void Start()
    {
        messagesPopupAnimationInFinished.AddListener(OnMessagesPopupAnimationInFinished);
        messagesPopupAnimationOutFinished.AddListener(OnMessagesPopupAnimationOutFinished);
        EnableTab(MessagesTabs.MESSAGE);
    }
    
    public void OnDestroy()
    {
        messagesPopupAnimationInFinished.RemoveListener(OnMessagesPopupAnimationInFinished);
        messagesPopupAnimationOutFinished.RemoveListener(OnMessagesPopupAnimationOutFinished);
        messagesPopupModalStarted.RemoveListener(OnMessagesPopupModalStarted);
    }

    #endregion
    
    /// <summary>
    /// Shows one content page and points scrollRect.content at it, so scrolling moves the visible
    /// page. The current page's tab shows its Disabled object and the other tab shows its Enabled
    /// object, and checkAll is hidden on both pages. Each branch then has messagesListView refresh
    /// the send button for that page.
    /// </summary>
    private void EnableTab(MessagesTabs enableTab)
    {
        if (enableTab == MessagesTabs.MESSAGE)
        {
            contentMessage.gameObject.SetActive(true);
            contentPrizes.gameObject.SetActive(false);
            scrollRect.content = contentMessage;
            tabMessagesEnabled.SetActive(false);
            tabMessagesDisabled.SetActive(true);
            tabPrizesEnabled.SetActive(true);
            tabPrizesDisabled.SetActive(false);
            checkAll.SetActive(false);
            messagesListView.CheckSendButton(MessagesTabs.MESSAGE);
            // Only the messages page resets the toggles; the prizes page runs CheckPrizesScroll
            // instead.
            messagesListView.SetAllToggleCheck();
        }
        else
        {
            contentMessage.gameObject.SetActive(false);
            contentPrizes.gameObject.SetActive(true);
            scrollRect.content = contentPrizes;
            tabPrizesEnabled.SetActive(false);
            tabPrizesDisabled.SetActive(true);
            tabMessagesEnabled.SetActive(true);
            tabMessagesDisabled.SetActive(false);
            checkAll.SetActive(false);
            messagesListView.CheckSendButton(MessagesTabs.PRIZES);
            messagesListView.CheckPrizesScroll();
        }
    }

    public void OnClickHandlerClose()
    {
        CloseMessagePopup();
    }

    public void OnClickHandlerMessages()
    {
	    soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
        EnableTab(MessagesTabs.MESSAGE);
    }
    
    public void OnClickHandlerPrizes()
    {
	    soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
        EnableTab(MessagesTabs.PRIZES);
    }

    /// <summary>
    /// The close button and the back key both go through here, so both play the close sound before
    /// the out animation.
    /// </summary>
    private void CloseMessagePopup()
    {
	    soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, TabTale.SoundLayer.Main);
	    animator.SetTrigger("AnimationOut");
    }

    #region Callback signals methods

    private void OnMessagesPopupModalStarted()
    {
        contentMessage.gameObject.SetActive(true);
        contentPrizes.gameObject.SetActive(false);
        scrollRect.content = contentMessage;
        messagesListView.ShowMessages();
        messagesListView.ShowPrizes();
        // EnableTab repeats the page switch above and also resets the tab graphics and list state,
        // so the popup always reopens on the messages page.
        EnableTab(MessagesTabs.MESSAGE);
        // When no Animator was assigned in the inspector, it is fetched from this GameObject the
        // first time the popup opens.
        if (animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }
        animator.SetTrigger("AnimationIn");
    }

    private void OnMessagesPopupAnimationInFinished()
    {

    }

    private void OnMessagesPopupAnimationOutFinished()
    {
        gameObject.GetComponent<AppModalView>().Close();
    }
    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
        CloseMessagePopup();
        return true;
    }

    #endregion
}
