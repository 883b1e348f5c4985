using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The popups of the characters and unlocks: the yearbook and its entry, select hero, and the
    /// unlock popup. The yearbook entry's path is the one its configs name.
    /// </summary>
    public static class CharacterPopups
    {
        public static void Register()
        {
            Engine.RegisterPrefab("Prefabs/Popup/Map/AllCharactersPopUp", BuildYearbook);
            Engine.RegisterPrefab("Prefabs/Yearbook/Character", BuildYearbookEntry);
            Engine.RegisterPrefab("Prefabs/Popup/Map/SelectHeroPopup", BuildSelectHero);
            Engine.RegisterPrefab("Prefabs/Popup/Map/UnlockPopup", BuildUnlock);
        }

        /// <summary>
        /// The yearbook: the students' and teachers' tabs with their titles, the scrolled list
        /// whose first row "item" is the template of the others, the detail pane and its texts.
        /// </summary>
        private static void BuildYearbook(GameObject root)
        {
            root.AddComponent<Animator>();
            ModalAllCharactersPopUp popup = root.AddComponent<ModalAllCharactersPopUp>();
            popup.patronButton = Scenes.AddButton("StudentsTab", root.transform, popup.OnClickTabStudents);
            popup.patronTitleEnable = Scenes.AddUI<Text>("TitleEnabled", popup.patronButton.transform);
            popup.patronTitleDisable = Scenes.AddUI<Text>("TitleDisabled", popup.patronButton.transform);
            popup.watcherButton = Scenes.AddButton("TeachersTab", root.transform, popup.OnClickTabTeachers);
            popup.watcherTitleEnable = Scenes.AddUI<Text>("TitleEnabled", popup.watcherButton.transform);
            popup.watcherTitleDisable = Scenes.AddUI<Text>("TitleDisabled", popup.watcherButton.transform);

            ScrollRect scroll = Scenes.AddUI<ScrollRect>("ScrollView", root.transform, 900f, 1200f);
            popup.scrollView = scroll.gameObject;
            popup.scrollGridPanel = scroll.gameObject;
            popup.listOfItemsObj = Scenes.AddUI<RectTransform>("List", scroll.transform).gameObject;
            popup.itemTamplate = Scenes.AddUI<RectTransform>("item", popup.listOfItemsObj.transform, 200f, 200f).gameObject;

            popup.itemContainer = Scenes.AddUI<RectTransform>("SelectedCharacter", root.transform, 400f, 400f).gameObject;
            popup.titleContainer = Scenes.AddUI<Text>("SelectedName", root.transform);
            popup.desriptionContainer = Scenes.AddUI<Text>("SelectedDescription", root.transform);
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickClose);
        }

        /// <summary>
        /// A yearbook entry: a button with its unlocked and locked images.
        /// </summary>
        private static void BuildYearbookEntry(GameObject root)
        {
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
            root.AddComponent<Button>();
            AllCharactersProperty entry = root.AddComponent<AllCharactersProperty>();
            entry.IconImgHolder = Scenes.AddUI<Image>("Icon", root.transform, 200f, 200f).gameObject;
            entry.UnlockImgHolder = Scenes.AddUI<Image>("Locked", root.transform, 200f, 200f).gameObject;
        }

        private static void BuildSelectHero(GameObject root)
        {
            root.AddComponent<Animator>();
            ModalSelectHeroPopup popup = root.AddComponent<ModalSelectHeroPopup>();
            Scenes.AddButton("TomButton", root.transform, popup.OnClickHandlerTom);
            Scenes.AddButton("TammyButton", root.transform, popup.OnClickHandlerTammy);
        }

        /// <summary>
        /// The unlock popup: the gift box in its holder, the tap that opens and closes it, the
        /// revealed item's image and texts, and the parts that only a graduation-cap reward or
        /// only a gift shows.
        /// </summary>
        private static void BuildUnlock(GameObject root)
        {
            root.AddComponent<Animator>();
            ModalUnlockPopup popup = root.AddComponent<ModalUnlockPopup>();
            popup.topTitle = Scenes.AddUI<Text>("TopTitle", root.transform);
            popup.BoxHolder = Scenes.Child("BoxHolder", root.transform);
            popup.giftBox = Scenes.Child("GiftBox", popup.BoxHolder.transform);
            popup.giftBox.AddComponent<Animator>();
            popup.animatGiftHolder = Scenes.Add<Animator>("GiftHolder", root.transform);
            popup.animatGiftHolder.gameObject.SetActive(false);
            popup.imageHolder = Scenes.AddUI<Image>("Image", popup.animatGiftHolder.transform, 300f, 300f).gameObject;
            popup.descTitle = Scenes.AddUI<Text>("Title", root.transform);
            popup.description = Scenes.AddUI<Text>("Description", root.transform);
            popup.descriptionGradCap = Scenes.AddUI<Text>("GraduationCapDescription", root.transform);
            popup.fxOnRewardShow = Scenes.Add<ParticleSystem>("RewardFx", root.transform);
            popup.bigTap = Scenes.AddUI<Image>("BigTap", root.transform);
            popup.tapToContinue = Scenes.AddUI<Text>("TapToContinue", root.transform);
            popup.tapToContinue.gameObject.SetActive(false);
            popup.graduatingCapElements = new List<GameObject>() { popup.descriptionGradCap.gameObject };
            popup.regularElements = new List<GameObject>() { popup.description.gameObject };
            Scenes.AddButton("TapArea", root.transform, popup.OnTapHandler);
        }
    }
}
