using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inbox's two lists: a row for each message and each prize that the game server holds for the
/// player. Tapping a message opens it in the read popup.
/// </summary>
public class MessagesListView : GameView
{
    private const string ReadMessagePopupPath = "Prefabs/Popup/Map/ReadMessagePopup";

    [Inject]
    public MessagesService messagesService { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public ReadMessagePopupModalStarted readMessagePopupModalStarted { get; set; }

    public RectTransform contentMessage;
    public RectTransform contentPrizes;
    public GameObject messageTemplate;
    public GameObject prizeTemplate;
    public ScrollRect scrollRect;
    public GameObject sendButton;

    private readonly List<Toggle> messageToggles = new List<Toggle>();

    public void ShowMessages()
    {
        messageToggles.Clear();
        foreach (GameObject row in Fill(contentMessage, messageTemplate, messagesService.messages))
        {
            string message = row.GetComponentInChildren<Text>(true).text;
            row.GetComponent<Button>().onClick.AddListener(() => ReadMessage(message));
            messageToggles.Add(row.GetComponentInChildren<Toggle>(true));
        }
    }

    public void ShowPrizes()
    {
        Fill(contentPrizes, prizeTemplate, messagesService.prizes);
    }

    /// <summary>
    /// The send button is shown on the messages tab while there are messages.
    /// </summary>
    public void CheckSendButton(ModalPopupMessage.MessagesTabs tab)
    {
        sendButton.SetActive(tab == ModalPopupMessage.MessagesTabs.MESSAGE && messageToggles.Count > 0);
    }

    public void SetAllToggleCheck()
    {
        foreach (Toggle toggle in messageToggles)
        {
            toggle.isOn = true;
        }
    }

    /// <summary>
    /// Shows the prizes from the top of their list.
    /// </summary>
    public void CheckPrizesScroll()
    {
        scrollRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// Replaces the content's rows with one copy of the template for each text.
    /// </summary>
    private List<GameObject> Fill(RectTransform content, GameObject template, List<string> texts)
    {
        foreach (Transform old in content)
        {
            Destroy(old.gameObject);
        }
        List<GameObject> rows = new List<GameObject>();
        foreach (string text in texts)
        {
            GameObject row = Instantiate(template, content);
            row.SetActive(true);
            row.GetComponentInChildren<Text>(true).text = text;
            rows.Add(row);
        }
        return rows;
    }

    private void ReadMessage(string message)
    {
        AppModalHandle handle = new AppModalHandle(ReadMessagePopupPath, IModalMaskType.Masked);
        modalityManager.Add(handle, true, false);
        handle.AppModalView.GetComponentInChildren<Text>().text = message;
        readMessagePopupModalStarted.Dispatch();
    }
}
