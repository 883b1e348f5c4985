/*
 * Builds the character and unlock popups onto roots that the engine hands over by prefab path.
 * Register pairs each path with a builder. Each builder adds the popup's component to the root,
 * then creates or takes its named children and stores them in that component's fields. Every
 * button handler is a method of the component added at the start of the same builder, so that
 * component is always added before any button. Parts that appear only in some states are switched
 * off while they are built: the marks, the buy layouts, the store overlay and the tutorial hand.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The popups of the characters and unlocks: the character selection and its costume tile, the
    /// yearbook and its entry, select hero, and the unlock popup. The tile's and the yearbook
    /// entry's paths are the ones their configs name.
    /// </summary>
    public static class CharacterPopups
    {
        /// <summary>
        /// Only these six paths get a builder from this class. Changing a string here changes which
        /// prefab path the builder answers to, not the builder itself.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterPrefab("Prefabs/Popup/Map/CharacterSelectionPopup", BuildCharacterSelection);
            Engine.RegisterPrefab("Prefabs/CharacterSelection/CharacterItem", BuildCharacterItem);
            Engine.RegisterPrefab("Prefabs/Popup/Map/AllCharactersPopUp", BuildYearbook);
            Engine.RegisterPrefab("Prefabs/Yearbook/Character", BuildYearbookEntry);
            Engine.RegisterPrefab("Prefabs/Popup/Map/SelectHeroPopup", BuildSelectHero);
            Engine.RegisterPrefab("Prefabs/Popup/Map/UnlockPopup", BuildUnlock);
        }

        /// <summary>
        /// The character selection: Tom's and Tammy's tabs, each a pressed image and a button with
        /// its mark, over one scroll view of their two lists; the costume shown big with its texts
        /// and two effect circles; the buy part's layouts, one shown at a time; the coins.
        /// </summary>
        private static void BuildCharacterSelection(GameObject root)
        {
            ModalPopupCharacterSelection popup = root.AddComponent<ModalPopupCharacterSelection>();
            // The scroll view is 1000 by 400. Both costume lists are parented to it with a width
            // of 0 and the view's 400 height, so the two lists share one viewport.
            popup.scrollView = Scenes.AddUI<ScrollRect>("ScrollView", root.transform, 1000f, 400f);
            popup.charactersContent = Scenes.AddUI<RectTransform>("TomCostumes", popup.scrollView.transform, 0f, 400f);
            popup.dancesContent = Scenes.AddUI<RectTransform>("TammyCostumes", popup.scrollView.transform, 0f, 400f);
            // Center is stored only as a transform. Nothing is sized or drawn on it here.
            popup.centerSnapElement = Scenes.Child("Center", root.transform).transform;
            // The tab's call-to-action mark is created under the tab and hidden at once. Unlike
            // the buy button's mark, it is kept in no field.
            popup.tomButton = Scenes.AddButton("TomTab", root.transform, popup.OnClickHandlerGarfield).gameObject;
            Scenes.Child("CallToActionMark", popup.tomButton.transform).SetActive(false);
            popup.tuffyButton = Scenes.AddButton("TammyTab", root.transform, popup.OnClickHandlerDances).gameObject;
            Scenes.Child("CallToActionMark", popup.tuffyButton.transform).SetActive(false);
            // The pressed images are siblings of the tabs, not their children, so hiding a tab
            // button leaves its pressed image as it is.
            popup.tomButtonInactive = Scenes.AddUI<Image>("TomTabPressed", root.transform).gameObject;
            popup.tuffyButtonInactive = Scenes.AddUI<Image>("TammyTabPressed", root.transform).gameObject;

            popup.title = Scenes.AddUI<Text>("Title", root.transform);
            popup.description = Scenes.AddUI<Text>("Description", root.transform);
            popup.imageHolder = Scenes.AddUI<Image>("BigImage", root.transform, 500f, 500f).gameObject;
            // Both effect circles use the same child names (Counter, Description, Fill). Only
            // their Effect1 and Effect2 parents tell them apart, so those parents' names must stay
            // distinct.
            Transform effect1 = Scenes.Child("Effect1", root.transform).transform;
            popup.Effect1Counter = Scenes.AddUI<Text>("Counter", effect1);
            popup.Effect1Description = Scenes.AddUI<Text>("Description", effect1);
            popup.Effect1FillImage = Scenes.AddUI<Image>("Fill", effect1);
            Transform effect2 = Scenes.Child("Effect2", root.transform).transform;
            popup.Effect2Counter = Scenes.AddUI<Text>("Counter", effect2);
            popup.Effect2Description = Scenes.AddUI<Text>("Description", effect2);
            popup.Effect2FillImage = Scenes.AddUI<Image>("Fill", effect2);

            // The standard and the discounted buy are separate buttons wired to the same
            // OnclickHandlerBuy, so the click alone does not say which price was shown.
            Transform buy = Scenes.AddButton("Buy", root.transform, popup.OnclickHandlerBuy).transform;
            popup.buyPartStandardBuy = buy.gameObject;
            popup.priceStandard = Scenes.AddUI<Text>("Price", buy);
            popup.priceIconStandard = Scenes.AddUI<Image>("PriceIcon", buy);
            // This mark is stored and left active. It is still unseen after the build, because its
            // parent Buy is hidden with the other layouts below.
            popup.callToActionMark = Scenes.Child("CallToActionMark", buy);
            Transform discount = Scenes.AddButton("BuyWithDiscount", root.transform, popup.OnclickHandlerBuy).transform;
            popup.buyPartStandardBuyWithDiscount = discount.gameObject;
            popup.priceDiscount = Scenes.AddUI<Text>("Price", discount);
            popup.priceIconDiscount = Scenes.AddUI<Image>("PriceIcon", discount);
            popup.oldPrice = Scenes.AddUI<Text>("OldPrice", discount);
            popup.buyPartFacebook = Scenes.AddButton("Facebook", root.transform, popup.OnClickHandlerFacebook).gameObject;
            popup.buyPartSwitch = Scenes.AddButton("Switch", root.transform, popup.OnClickHandlerSwitch).gameObject;
            // InUse is a plain child with no button, so it has no click handler.
            popup.buyPartInUse = Scenes.Child("InUse", root.transform);
            Transform progress = Scenes.Child("CollectProgress", root.transform).transform;
            popup.buyPartCollectProgress = progress.gameObject;
            popup.currentCollectibleCounterText = Scenes.AddUI<Text>("Counter", progress);
            popup.collectiblesFillAmount = Scenes.AddUI<Image>("Fill", progress);
            popup.collectiblesTokenImageHolder = Scenes.AddUI<Image>("Token", progress).gameObject;
            // The array holds all six layouts. The loop hides every one of them, so when the build
            // ends no buy layout is visible.
            popup.buyPartLayouts = new GameObject[] { popup.buyPartStandardBuy, popup.buyPartStandardBuyWithDiscount, popup.buyPartFacebook, popup.buyPartSwitch, popup.buyPartInUse, popup.buyPartCollectProgress };
            foreach (GameObject layout in popup.buyPartLayouts)
            {
                layout.SetActive(false);
            }
            // The store overlay is stored, then hidden, so the popup opens without it.
            popup.contactingStoreOverlay = Scenes.Child("ContactingStore", root.transform);
            popup.contactingStoreOverlay.SetActive(false);

            popup.softCurrency = Scenes.AddUI<Text>("SoftCurrency", root.transform);
            popup.plusCurrencyButton = Scenes.AddButton("SoftCurrencyPlus", root.transform, popup.OnClickHandlerSoftCurrencyPlus);
            popup.closeButton = Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
            // The tutorial hand is a Pulsar object that starts hidden.
            popup.tutorialHand = Scenes.Add<Pulsar>("TutorialHand", root.transform).gameObject;
            popup.tutorialHand.SetActive(false);
            // The two tutorial step children only mark positions. No component or size is given to
            // them.
            popup.tutFirstStepPosHolder = Scenes.Child("TutorialFirstStep", root.transform).transform;
            popup.tutSecondStepPosHolder = Scenes.Child("TutorialSecondStep", root.transform).transform;
        }

        /// <summary>
        /// A costume's tile: its silhouette, its picture (the holder's one child, which grows when
        /// centred), the tap that centres it, its spotlight, checkmark and mark.
        /// </summary>
        private static void BuildCharacterItem(GameObject root)
        {
            // The tile's root gets its own RectTransform of 200 by 300. The silhouette and the
            // image holder use the same size, so they lie exactly over each other.
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 300f);
            ItemCharacter tile = root.AddComponent<ItemCharacter>();
            tile.silhouetteHolder = Scenes.AddUI<Image>("Silhouette", root.transform, 200f, 300f).gameObject;
            tile.imageHolder = Scenes.AddUI<Image>("Image", root.transform, 200f, 300f).gameObject;
            // Picture is kept in no field. It is reached only through imageHolder's transform,
            // where it is the only child this builder adds.
            Scenes.AddUI<RectTransform>("Picture", tile.imageHolder.transform, 200f, 300f);
            tile.charachterButton = Scenes.AddButton("Button", root.transform, tile.OnClickHandlerCharacter);
            // The spotlight and the checkmark are stored but start hidden. The tile's mark is also
            // hidden, but nothing keeps a reference to it.
            tile.spotLight = Scenes.Child("SpotLight", root.transform);
            tile.spotLight.SetActive(false);
            tile.checkmark = Scenes.Child("Checkmark", root.transform);
            tile.checkmark.SetActive(false);
            Scenes.Child("CallToActionMark", root.transform).SetActive(false);
        }

        /// <summary>
        /// The yearbook: the students' and teachers' tabs with their titles, the scrolled list
        /// whose first row "item" is the template of the others, the detail pane and its texts.
        /// </summary>
        private static void BuildYearbook(GameObject root)
        {
            // The Animator is added without a controller here.
            root.AddComponent<Animator>();
            ModalAllCharactersPopUp popup = root.AddComponent<ModalAllCharactersPopUp>();
            // The patron fields hold the Students tab and the watcher fields hold the Teachers
            // tab. Each tab has an enabled and a disabled title as children, and both titles are
            // left active by this builder.
            popup.patronButton = Scenes.AddButton("StudentsTab", root.transform, popup.OnClickTabStudents);
            popup.patronTitleEnable = Scenes.AddUI<Text>("TitleEnabled", popup.patronButton.transform);
            popup.patronTitleDisable = Scenes.AddUI<Text>("TitleDisabled", popup.patronButton.transform);
            popup.watcherButton = Scenes.AddButton("TeachersTab", root.transform, popup.OnClickTabTeachers);
            popup.watcherTitleEnable = Scenes.AddUI<Text>("TitleEnabled", popup.watcherButton.transform);
            popup.watcherTitleDisable = Scenes.AddUI<Text>("TitleDisabled", popup.watcherButton.transform);

            ScrollRect scroll = Scenes.AddUI<ScrollRect>("ScrollView", root.transform, 900f, 1200f);
            // scrollView and scrollGridPanel point to the same object, so anything done to one is
            // seen through the other.
            popup.scrollView = scroll.gameObject;
            popup.scrollGridPanel = scroll.gameObject;
            popup.listOfItemsObj = Scenes.AddUI<RectTransform>("List", scroll.transform).gameObject;
            // The template is a real 200 by 200 row inside List and is left active, so it is part
            // of the list as built.
            popup.itemTamplate = Scenes.AddUI<RectTransform>("item", popup.listOfItemsObj.transform, 200f, 200f).gameObject;

            // The detail pane is a 400 by 400 holder with a name text and a description text
            // beside it. Both texts are children of the root, not of the holder.
            popup.itemContainer = Scenes.AddUI<RectTransform>("SelectedCharacter", root.transform, 400f, 400f).gameObject;
            popup.titleContainer = Scenes.AddUI<Text>("SelectedName", root.transform);
            popup.desriptionContainer = Scenes.AddUI<Text>("SelectedDescription", root.transform);
            // The close button is kept in no field. Its click goes to OnClickClose.
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickClose);
        }

        /// <summary>
        /// A yearbook entry: a button with its unlocked and locked images.
        /// </summary>
        private static void BuildYearbookEntry(GameObject root)
        {
            // A Button is added to the root, but no listener is added here.
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
            root.AddComponent<Button>();
            AllCharactersProperty entry = root.AddComponent<AllCharactersProperty>();
            // Icon and Locked are the same 200 by 200 size. Locked is added later, so as the later
            // sibling it draws over Icon whenever both are active.
            entry.IconImgHolder = Scenes.AddUI<Image>("Icon", root.transform, 200f, 200f).gameObject;
            entry.UnlockImgHolder = Scenes.AddUI<Image>("Locked", root.transform, 200f, 200f).gameObject;
        }

        /// <summary>
        /// Gives the select-hero root an Animator and its popup, then adds two buttons that are
        /// kept in no field. Their clicks go to OnClickHandlerTom and OnClickHandlerTammy.
        /// </summary>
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
            // The gift box is a child of BoxHolder and gets its own Animator, separate from the
            // one on the root.
            popup.giftBox = Scenes.Child("GiftBox", popup.BoxHolder.transform);
            popup.giftBox.AddComponent<Animator>();
            // GiftHolder is hidden, so the reward image built inside it is hidden too until the
            // holder is shown.
            popup.animatGiftHolder = Scenes.Add<Animator>("GiftHolder", root.transform);
            popup.animatGiftHolder.gameObject.SetActive(false);
            popup.imageHolder = Scenes.AddUI<Image>("Image", popup.animatGiftHolder.transform, 300f, 300f).gameObject;
            popup.descTitle = Scenes.AddUI<Text>("Title", root.transform);
            popup.description = Scenes.AddUI<Text>("Description", root.transform);
            popup.descriptionGradCap = Scenes.AddUI<Text>("GraduationCapDescription", root.transform);
            popup.fxOnRewardShow = Scenes.Add<ParticleSystem>("RewardFx", root.transform);
            popup.bigTap = Scenes.AddUI<Image>("BigTap", root.transform);
            // The tap-to-continue text starts hidden, while the BigTap image stays visible.
            popup.tapToContinue = Scenes.AddUI<Text>("TapToContinue", root.transform);
            popup.tapToContinue.gameObject.SetActive(false);
            // Each list holds just one object, the description for its own case. The title, image,
            // effects and tap texts are in neither list.
            popup.graduatingCapElements = new List<GameObject>() { popup.descriptionGradCap.gameObject };
            popup.regularElements = new List<GameObject>() { popup.description.gameObject };
            // Taps reach OnTapHandler through the TapArea button. BigTap is only an Image and has
            // no handler.
            Scenes.AddButton("TapArea", root.transform, popup.OnTapHandler);
        }
    }
}
