using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The popups of rate us, the messages, reading a message and the story intro. Nothing in the
    /// game names the story intro's prefab, so its path here is the host's own.
    /// </summary>
    public static class MapPopups
    {
        public static void Register()
        {
            Engine.RegisterPrefab("Prefabs/Popup/Map/RateUsPopUp", BuildRateUs);
            Engine.RegisterPrefab("Prefabs/Popup/Map/MessagePopup", BuildMessages);
            Engine.RegisterPrefab("Prefabs/Popup/Map/ReadMessagePopup", BuildReadMessage);
            Engine.RegisterPrefab("Prefabs/Popup/StoryIntro", BuildStoryIntro);
        }

        private static void BuildRateUs(GameObject root)
        {
            root.AddComponent<Animator>();
            ModalPopupRateUs popup = root.AddComponent<ModalPopupRateUs>();
            popup.NeverShowToggle = Scenes.AddUI<Toggle>("NeverShowToggle", root.transform);
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
            Scenes.AddButton("LaterButton", root.transform, popup.OnLaterClicked);
            Scenes.AddButton("RateButton", root.transform, popup.OnRateUsClicked);
        }

        /// <summary>
        /// The inbox: a tab of messages and one of prizes over one scroll view; each tab's "Enabled"
        /// art is the button that selects it. The list view fills the contents from its row templates.
        /// </summary>
        private static void BuildMessages(GameObject root)
        {
            ModalPopupMessage popup = root.AddComponent<ModalPopupMessage>();
            popup.animator = root.AddComponent<Animator>();
            popup.scrollRect = Scenes.AddUI<ScrollRect>("ScrollView", root.transform, 600f, 800f);
            popup.contentMessage = Scenes.AddUI<RectTransform>("Messages", popup.scrollRect.transform);
            popup.contentPrizes = Scenes.AddUI<RectTransform>("Prizes", popup.scrollRect.transform);
            popup.tabMessagesEnabled = Scenes.AddButton("MessagesTabEnabled", root.transform, popup.OnClickHandlerMessages).gameObject;
            popup.tabMessagesDisabled = Scenes.AddUI<Image>("MessagesTabDisabled", root.transform).gameObject;
            popup.tabPrizesEnabled = Scenes.AddButton("PrizesTabEnabled", root.transform, popup.OnClickHandlerPrizes).gameObject;
            popup.tabPrizesDisabled = Scenes.AddUI<Image>("PrizesTabDisabled", root.transform).gameObject;
            popup.checkAll = Scenes.Child("CheckAll", root.transform);
            popup.sendButton = Scenes.AddUI<Button>("SendButton", root.transform).gameObject;
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);

            MessagesListView list = popup.scrollRect.gameObject.AddComponent<MessagesListView>();
            list.scrollRect = popup.scrollRect;
            list.contentMessage = popup.contentMessage;
            list.contentPrizes = popup.contentPrizes;
            list.sendButton = popup.sendButton;
            list.messageTemplate = Scenes.AddUI<Button>("MessageRow", list.transform).gameObject;
            Scenes.AddUI<Text>("Text", list.messageTemplate.transform);
            Scenes.AddUI<Toggle>("Toggle", list.messageTemplate.transform);
            list.messageTemplate.SetActive(false);
            list.prizeTemplate = Scenes.AddUI<RectTransform>("PrizeRow", list.transform).gameObject;
            Scenes.AddUI<Text>("Text", list.prizeTemplate.transform);
            list.prizeTemplate.SetActive(false);
            popup.messagesListView = list;
        }

        private static void BuildReadMessage(GameObject root)
        {
            root.AddComponent<Animator>();
            ModalPopupReadMessage popup = root.AddComponent<ModalPopupReadMessage>();
            Scenes.AddUI<Text>("Text", root.transform);
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }

        /// <summary>
        /// The story intro: its frames' art, the two holders that show them in turn, and the black
        /// screen that it fades out at the end.
        /// </summary>
        private static void BuildStoryIntro(GameObject root)
        {
            root.AddComponent<RectTransform>();
            root.AddComponent<Image>();
            ModalStoryIntro intro = root.AddComponent<ModalStoryIntro>();
            intro.frames = new List<Sprite>();
            for (int i = 1; i <= 3; i++)
            {
                intro.frames.Add(Resources.Load<Sprite>("StoryIntro/Frame" + i));
            }
            intro.frameHolder = new List<Image>();
            intro.animateHolder = new List<Animator>();
            for (int i = 1; i <= 2; i++)
            {
                Image holder = Scenes.AddUI<Image>("FrameHolder" + i, root.transform, 1080f, 1920f);
                intro.frameHolder.Add(holder);
                intro.animateHolder.Add(holder.gameObject.AddComponent<Animator>());
            }
            Scenes.AddButton("SkipButton", root.transform, intro.OnSkipButtonClick);
        }
    }
}
