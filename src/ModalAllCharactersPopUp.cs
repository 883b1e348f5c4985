/*
 * Builds and runs the yearbook pop-up: a scrollable list of student and teacher characters, plus a
 * detail panel for the selected one. When the start signal arrives, OnPopUpStarted queues
 * OpenYearbookInNextFrame on the per-frame updater. On its first frame that method rebuilds,
 * filters and sorts both lists from the config models; on the next it plays the in animation and,
 * 0.3 seconds later, fills the list with students. AddItemsInPanel reuses the template as entry
 * zero and clones it for the rest, then selects the first entry and starts FakeElastic, which
 * clamps the list's vertical position every frame. The tab buttons rebuild the list for the other
 * group, and closing returns the pooled images, destroys the entries and plays the out animation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;

public class ModalAllCharactersPopUp : BaseModalView {

    public GameObject itemContainer;
    public Text titleContainer;
    public Text desriptionContainer;

    public Button patronButton;
    public Text patronTitleEnable;
    public Text patronTitleDisable;
    public Button watcherButton;
    public Text watcherTitleEnable;
    public Text watcherTitleDisable;

    public GameObject scrollGridPanel;
    public GameObject listOfItemsObj;
    public GameObject itemTamplate;
    public GameObject scrollView;

    /// <summary>
    /// The two yearbook signals drive opening and closing, and itemServices supplies the character
    /// images and takes them back when entries are cleared.
    /// </summary>
    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public PatronConfigModel patronConfigModel { get; set; }

    [Inject]
    public WatcherConfigModel watcherConfigModel { get; set; }

    [Inject]
    public ModalYearBookStarted modalYearBookStarted { get; set; }

    [Inject]
    public ModalYearBookOutFinished modalYearBookOutFinished { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    /// <summary>
    /// Set by AddItemsInPanel to the list parent and the template. DelaySelectCharacter later reads
    /// itemTemp as the entry whose image is copied into the detail panel.
    /// </summary>
    private GameObject itemTemp;
    private GameObject parentTemp;

    /// <summary>
    /// Rebuilt from the config models on every open, then filtered and sorted. Removals and
    /// reordering apply to these local lists, not to the lists the models return.
    /// </summary>
    private List<PatronConfigData> allStudents = new List<PatronConfigData>();
    private List<WatcherConfigData> allTeachers = new List<WatcherConfigData>();

    /// <summary>
    /// False after OnPopUpStarted, so OpenYearbookInNextFrame sorts on its first call and fills the
    /// grid only on the second, one frame later.
    /// </summary>
    private bool openYearBook;
    /// <summary>
    /// Update invokes this delegate every frame; methods are added to start per-frame work and
    /// removed to stop it.
    /// </summary>
    private delegate void Updater();
    private Updater updater;
    /// <summary>
    /// Scratch vector reused by FakeElastic so no new vector is built each frame.
    /// </summary>
    private Vector3 _locPosTmp = Vector3.zero;
    /// <summary>
    /// These starting limits are overwritten by AddItemsInPanel before FakeElastic is ever
    /// attached.
    /// </summary>
    private float listSlideTopLimit = 1350f;
    private float listSlideBottomLimit = 600f;
    private Animator anim;

    #region MonoBehaviour Implementation

    protected override void Awake() {
        base.Awake();
        // Empty stays attached for the object's whole life, so updater is never null when Update
        // invokes it, even after every other method is removed.
        updater += Empty;
        // Paired with the RemoveListener in OnDestroy, so there is one subscription for the
        // object's lifetime.
        modalYearBookStarted.AddListener(OnPopUpStarted);
    }

    private void Empty() { }

    protected override void Start() {
        base.Start();
        modalYearBookOutFinished.AddListener(CloseModal);
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        modalYearBookStarted.RemoveListener(OnPopUpStarted);
        modalYearBookOutFinished.RemoveListener(CloseModal);
    }

    /// <summary>
    /// Runs from the updater across two frames. The first call sorts and sets the flag; the second
    /// removes itself and fills the grid. The fill therefore always starts one frame after the
    /// lists are ready.
    /// </summary>
    private void OpenYearbookInNextFrame() {
        if (openYearBook) {
            updater -= OpenYearbookInNextFrame;
            DevDebug.LogDralara("YearBook FillContainer  GetLastLevelIndexWithFinishedPinAnim: " + mapStateModel.GetLastLevelIndexWithFinishedPinAnim());
            FillGrid();
        }
        else {
            SortListByLevelUnlock();
            openYearBook = true;
        }
    }

    private void Update() {
        updater();
    }

    protected override void AddListeners() {
        base.AddListeners();

    }

    protected override void RemoveListeners() {
        base.RemoveListeners();
        // Destroys the cloned entries and the template's content; the entry named exactly "item"
        // is kept (see RemoveChildrenFromPanel).
        RemoveChildrenFromPanel(listOfItemsObj);
    }

    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
        // Disabling clears the list too, so a reopened pop-up starts from the bare template.
        RemoveChildrenFromPanel(listOfItemsObj);
    }
    #endregion


    private void OnPopUpStarted() {
        // Init is called here only when the active scene is named "Corridor".
        if(SceneManager.GetActiveScene().name == "Corridor")
          itemServices.Init();
        
        // Resetting the flag makes the next OpenYearbookInNextFrame call sort again rather than
        // fill.
        openYearBook = false;

        // Opens on the students tab: its button is made non-interactive as the current tab and the
        // teachers button is enabled. This matches DelayAnimationIn, which fills students.
        patronButton.interactable = false;
        patronTitleDisable.enabled = true;
        patronTitleEnable.enabled = false;
        watcherButton.interactable = true;
        watcherTitleDisable.enabled = false;
        watcherTitleEnable.enabled = true;

        // Removing before adding keeps at most one copy in the delegate, so a repeated start
        // signal does not run the open sequence twice per frame.
        updater -= OpenYearbookInNextFrame;
        updater += OpenYearbookInNextFrame;
    }

    #region Functions
    /// <summary>
    /// Rebuilds the list for one group. Entry 0 reuses the template object; entries 1 and up are
    /// clones named "item1", "item2" and so on. RemoveChildrenFromPanel later destroys those clones
    /// outright, because only the exact name "item" is spared. Each entry is filled by a FillItem
    /// coroutine, and DelaySelectCharacter then selects entry 0.
    /// </summary>
    void AddItemsInPanel<T>(GameObject root, List<T> listOfItems) where T : IConfigData {
        parentTemp = listOfItemsObj;
        itemTemp = itemTamplate;
        ScrollRect sr = scrollView.GetComponent<ScrollRect>();
        // Scrolls back to the left edge for the new list.
        sr.horizontalNormalizedPosition = 0;

        // Images must go back to the holder before the entries holding them are destroyed, so
        // these two calls stay in this order.
        RemoveImagesInChildrenFromPanel(parentTemp);
        RemoveChildrenFromPanel(parentTemp);

        // The exact list type picks the analytics label and the clamp limits; anything that is not
        // a List<WatcherConfigData> counts as students. For example, teachers allow a list y from
        // 630 to 1500, students from 630 to 1250.
        if (typeof(List<WatcherConfigData>) == listOfItems.GetType()) {
            analytics.YearbookEnteredEvent("Teachers");
            listSlideTopLimit = 1500f;
            listSlideBottomLimit = 630f;
        }
        else {
            analytics.YearbookEnteredEvent("Students");
            listSlideTopLimit = 1250f;
            listSlideBottomLimit = 630f;
        }

        for (int i = 0; i < listOfItems.Count; i++) {
            if (i > 0) {
                GameObject thisItem = Instantiate(itemTemp);
                thisItem.name = "item" + i;
                thisItem.transform.SetParent(parentTemp.transform);
                thisItem.transform.localScale = itemTemp.transform.localScale;
                thisItem.transform.position = itemTemp.transform.position;
                // FillItem waits for the end of the frame, so every entry is still empty when this
                // loop ends.
                StartCoroutine(FillItem(thisItem, listOfItems[i]));
            }
            else {
                StartCoroutine(FillItem(itemTemp, listOfItems[i]));
            }
        }

        StartCoroutine(DelaySelectCharacter(listOfItems));
    }

    /// <summary>
    /// Runs every frame once attached. It clamps the list's local y into the range from
    /// listSlideBottomLimit to listSlideTopLimit and leaves x and z alone. With the teacher limits,
    /// y 1600 becomes 1500, y 0 becomes 630, and y 900 is unchanged.
    /// </summary>
    private void FakeElastic() {
        if (listOfItemsObj.GetComponent<RectTransform>().localPosition.y > listSlideTopLimit) {
            _locPosTmp = listOfItemsObj.GetComponent<RectTransform>().localPosition;
            _locPosTmp.y = listSlideTopLimit;
            listOfItemsObj.GetComponent<RectTransform>().localPosition = _locPosTmp;
        }

        if (listOfItemsObj.GetComponent<RectTransform>().localPosition.y < listSlideBottomLimit) {
            _locPosTmp = listOfItemsObj.GetComponent<RectTransform>().localPosition;
            _locPosTmp.y = listSlideBottomLimit;
            listOfItemsObj.GetComponent<RectTransform>().localPosition = _locPosTmp;
        }
    }

    /// <summary>
    /// Precondition: every config left after filtering must hold an "unlockAfterLevel" property
    /// whose value int.Parse accepts, or this method throws.
    /// </summary>
    private void SortListByLevelUnlock() {

        allTeachers.Clear();
        allStudents.Clear();

        List<WatcherConfigData> allTeachersFromModel = watcherConfigModel.GetAllWatcherConfigs();
        for (int i = 0; i < allTeachersFromModel.Count; i++) {
            allTeachers.Add(allTeachersFromModel[i].Clone() as WatcherConfigData);
        }

        List<PatronConfigData> allStudentsFromModel = patronConfigModel.GetAllPatronConfigs();
        for (int i = 0; i < allStudentsFromModel.Count; i++) {
            allStudents.Add(allStudentsFromModel[i].Clone() as PatronConfigData);
        }

        // Filtering runs before the sort, so hidden configs need no parsable level property.
        FilterListRemoveInvisible();

        List<KeyValuePair<int, WatcherConfigData>> tempTeachers = new List<KeyValuePair<int, WatcherConfigData>>();
        List<KeyValuePair<int, PatronConfigData>> tempStudents = new List<KeyValuePair<int, PatronConfigData>>();

        if (allTeachers != null) {
            for (int i = 0; i < allTeachers.Count; i++) {
                tempTeachers.Add(new KeyValuePair<int, WatcherConfigData>((int.Parse(allTeachers[i].properties.Find(x => x.id == "unlockAfterLevel").value)), allTeachers[i]));
            }

            // OrderBy is a stable sort, so levels 5, 2, 5 give 2, 5, 5, with the two 5s kept in
            // model order.
            var sortedTeacherEnum = tempTeachers.OrderBy(z => z.Key);
            allTeachers.Clear();

            foreach (KeyValuePair<int, WatcherConfigData> keyvalue in sortedTeacherEnum) {
                allTeachers.Add(keyvalue.Value);
            }

        }

        if (allStudents != null) {
            for (int i = 0; i < allStudents.Count; i++) {
                tempStudents.Add(new KeyValuePair<int, PatronConfigData>((int.Parse(allStudents[i].properties.Find(x => x.id == "unlockAfterLevel").value)), allStudents[i]));
            }

            var sortedStudentsEnum = tempStudents.OrderBy(z => z.Key);
            allStudents.Clear();
            foreach (KeyValuePair<int, PatronConfigData> keyvalue in sortedStudentsEnum) {
                allStudents.Add(keyvalue.Value);
            }
        }
    }

    /// <summary>
    /// Walks each list from the end, so RemoveAt never shifts an entry not yet visited. A "visible"
    /// value must be a string bool.Parse accepts, such as "true" or "false" in any case, or this
    /// throws. Configs without a "visible" property are kept.
    /// </summary>
    private void FilterListRemoveInvisible() {
        List<GenericPropertyData> tempinternalListForVisible = null;

        if (allTeachers != null) {
            for (int i = allTeachers.Count - 1; i >= 0; i--) {
                tempinternalListForVisible = allTeachers[i].properties;

                foreach (GenericPropertyData gpd in tempinternalListForVisible) {
                    if (gpd.id.Equals("visible") && bool.Parse(gpd.value) == false) {
                        allTeachers.RemoveAt(i);
                    }
                }
            }
        }

        if (allStudents != null) {
            for (int i = allStudents.Count - 1; i >= 0; i--) {
                tempinternalListForVisible = allStudents[i].properties;

                foreach (GenericPropertyData gpd in tempinternalListForVisible) {
                    if (gpd.id.Equals("visible") && bool.Parse(gpd.value) == false) {
                        allStudents.RemoveAt(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits until the end of the frame, clears the entry, then instantiates the character prefab
    /// into it through FillContainer in list mode. Finally it wires the prefab's Button to this
    /// entry and config; the lambda captures both, so each entry's click reports its own config.
    /// </summary>
    private IEnumerator FillItem<T>(GameObject thisItem, T itemConfig) where T : IConfigData {
        yield return new WaitForEndOfFrame();

        RemoveChildrenFromContainer(thisItem);

        AllCharactersProperty charProp = null;

        List<AssetData> ad = null;
        List<GenericPropertyData> gpd = null;

        // Any config that is not exactly WatcherConfigData is handled as PatronConfigData.
        if (itemConfig.GetType() == typeof(WatcherConfigData)) {
            WatcherConfigData wCD = itemConfig as WatcherConfigData;
            ad = wCD.assets;
            gpd = wCD.properties;
            charProp = FillContainer(null, thisItem, ad, gpd);
        }
        else {
            PatronConfigData pCD = itemConfig as PatronConfigData;
            ad = pCD.assets;
            gpd = pCD.properties;
            charProp = FillContainer(null, thisItem, ad, gpd);
        }

        // FillContainer returns null for a config whose "visible" is false, so only the filtered
        // lists may reach this line.
        charProp.gameObject.GetComponent<Button>().onClick.AddListener(() => OnCharacterButtonClick(thisItem, itemConfig));
    }

    /// <summary>
    /// Destroy is deferred until after the current frame's update, so the children still count in
    /// childCount until then.
    /// </summary>
    private void RemoveChildrenFromContainer(GameObject root) {
        if (root.transform.childCount > 0) {
            for (int i = root.transform.childCount - 1; i >= 0; i--) {
                Destroy(root.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Keeps the child named exactly "item", the template, and destroys only its first child, the
    /// instantiated prefab. Every other child, such as "item1", is destroyed whole.
    /// </summary>
    private void RemoveChildrenFromPanel(GameObject root) {
        for (int i = root.transform.childCount - 1; i >= 0; i--) {
            if (!root.transform.GetChild(i).gameObject.name.Equals("item")) {
                Destroy(root.transform.GetChild(i).gameObject);
            }
            else {
                if (root.transform.GetChild(i).childCount > 0) {
                    Destroy(root.transform.GetChild(i).GetChild(0).gameObject);
                }
            }
        }
    }

    /// <summary>
    /// For each cloned entry, hands the two images held by its AllCharactersProperty back to the
    /// map image holder. Each entry's first child must carry that component, and this has to run
    /// before RemoveChildrenFromPanel destroys the entries.
    /// </summary>
    private void RemoveImagesInChildrenFromPanel(GameObject root) {
        for (int i = root.transform.childCount - 1; i >= 0; i--) {
            if (!root.transform.GetChild(i).gameObject.name.Equals("item")) {
                AllCharactersProperty ac = root.transform.GetChild(i).gameObject.transform.GetChild(0).GetComponent<AllCharactersProperty>();
                itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(ac.IconImgHolder);
                itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(ac.UnlockImgHolder);
            }
            else {
                if (root.transform.GetChild(i).childCount > 0) {
                    AllCharactersProperty ac = root.transform.GetChild(0).gameObject.transform.GetChild(0).GetComponent<AllCharactersProperty>();
                    itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(ac.IconImgHolder);
                    itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(ac.UnlockImgHolder);
                }
            }
        }
    }

    /// <summary>
    /// Shows the chosen character in the detail container; rootObj is the list item whose image is
    /// duplicated.
    /// </summary>
    private void SetSelectedCharacterContainer<T>(GameObject rootObj, GameObject clicked, T itemConfig, bool itemIsClicked = true) {
        // Clears the detail container before FillContainer fills it again.
        RemoveChildrenFromContainer(clicked);

        List<AssetData> ad = null;
        List<GenericPropertyData> gpd = null;

        if (itemConfig.GetType() == typeof(WatcherConfigData)) {
            WatcherConfigData wCD = itemConfig as WatcherConfigData;
            ad = wCD.assets;
            gpd = wCD.properties;
            FillContainer(rootObj, clicked, ad, gpd, itemIsClicked);
        }
        else {
            PatronConfigData pCD = itemConfig as PatronConfigData;
            ad = pCD.assets;
            gpd = pCD.properties;
            FillContainer(rootObj, clicked, ad, gpd, itemIsClicked);
        }
    }

    /// <summary>
    /// Reads the asset and property lists into locals. A later duplicate id overwrites an earlier
    /// one, and an asset of the wrong type is logged and left empty. Nothing happens unless
    /// "visible" is true. List mode (rootObj null, itemIsClicked false) instantiates the prefab
    /// from Resources into clicked and returns it. Detail mode (itemIsClicked true) copies
    /// rootObj's image into clicked, sets the title and description texts and returns null.
    /// </summary>
    private AllCharactersProperty FillContainer(GameObject rootObj, GameObject clicked, List<AssetData> ad, List<GenericPropertyData> gpd, bool itemIsClicked = false) {
        AllCharactersProperty ac = null;

        string lockImage = string.Empty; ;
        string unlockImage = string.Empty; ;
        string prefabPath = string.Empty; ;

        string unlockdescription = string.Empty; ;
        string lockdescription = string.Empty; ;
        string unlockAfterLevel = string.Empty; ;
        string unlockdescriptionName = string.Empty;
        string lockdescriptionName = string.Empty;
        bool visible = false;

        foreach (AssetData data in ad) {
            if ("prefabPath" == data.id) {
                if (AssetType.Prefab == data.assetType) {
                    prefabPath = data.value;
                }
                else {
                    Debug.LogError("Error no " + AssetType.Prefab);
                }
            }

            if ("unlockImage" == data.id) {
                if (AssetType.Image == data.assetType) {
                    unlockImage = data.value;
                }
                else {
                    Debug.LogError("Error no " + AssetType.Image);
                }
            }

            if ("lockImage" == data.id) {
                if (AssetType.Image == data.assetType) {
                    lockImage = data.value;
                }
                else {
                    Debug.LogError("Error no " + AssetType.Image);
                }
            }
        }

        foreach (GenericPropertyData data in gpd) {

            if ("unlockdescription" == data.id) {
                unlockdescription = data.value;
            }

            if ("lockdescription" == data.id) {
                lockdescription = data.value;
            }

            if ("unlockAfterLevel" == data.id) {
                unlockAfterLevel = data.value;
            }

            if ("visible" == data.id) {
                visible = bool.Parse(data.value);
            }

            if ("yearbooknamelocked" == data.id) {
                lockdescriptionName = data.value;
            }

            if ("yearbooknameunlocked" == data.id) {
                unlockdescriptionName = data.value;
            }
        }

        if (visible) {

            if ((!itemIsClicked) && (rootObj == null)) {

                ac = Instantiate(Resources.Load<AllCharactersProperty>(prefabPath));

                ac.transform.SetParent(clicked.transform);
                ac.transform.localPosition = Vector3.zero;
                ac.transform.localScale = clicked.transform.localScale;

                ac.unlockDesription = unlockdescription;
                ac.lockDesription = lockdescription;
                ac.unlockAfterLevel = unlockAfterLevel;

                ac.yearbooknamelocked = lockdescriptionName;
                ac.yearbooknameunlocked = unlockdescriptionName;

                ac.visible = visible;

                // The unlockImage asset goes to IconImgHolder and lockImage to UnlockImgHolder.
                // The block below shows IconImgHolder once the pin animation for the unlock level
                // has finished, and UnlockImgHolder before that.
                itemServices.SetImageOnItemHolder(ac.IconImgHolder, unlockImage);
                itemServices.SetImageOnItemHolder(ac.UnlockImgHolder, lockImage);

                // int.Parse throws if the stored level is not an integer.
                if (mapStateModel.IsFinishedPinAnimation(int.Parse(ac.unlockAfterLevel))) {
                    ac.UnlockImgHolder.SetActive(false);
                    ac.IconImgHolder.SetActive(true);
                }
                else {
                    ac.IconImgHolder.SetActive(false);
                    ac.UnlockImgHolder.SetActive(true);
                }
            }
            else if (itemIsClicked) {
                RemoveChildrenFromContainer(clicked);

                // The first child of rootObj is the list entry built earlier, so its image is
                // copied instead of being loaded again.
                itemServices.SetImageDuplicateOnItemHolder(clicked, rootObj.transform.GetChild(0).gameObject);

                // The same unlock test picks the unlocked or locked name and description for the
                // panel.
                if (mapStateModel.IsFinishedPinAnimation(int.Parse(unlockAfterLevel))) {
                    titleContainer.text = unlockdescriptionName;
                    desriptionContainer.text = unlockdescription;
                }
                else {
                    titleContainer.text = lockdescriptionName;
                    desriptionContainer.text = lockdescription;
                }
            }
        }

        return ac;
    }
    #endregion

    #region Animations And Delays
    /// <summary>
    /// Removing FakeElastic first stops the per-frame clamp from running after the view is closed.
    /// </summary>
    private void CloseModal() {

        updater -= FakeElastic;

        gameObject.GetComponent<AppModalView>().Close();
    }

    /// <summary>
    /// The Animator is fetched once and cached.
    /// </summary>
    private void FillGrid() {
        if (anim == null) {
            anim = gameObject.GetComponent<Animator>();
        }

        anim.SetTrigger("AnimationIn");
        // The students list is filled 0.3 seconds after the in trigger fires.
        StartCoroutine(DelayAnimationIn(0.3f));
    }

    private IEnumerator DelayAnimationIn(float delay) {
        yield return new WaitForSeconds(delay);

        this.AddItemsInPanel<PatronConfigData>(scrollGridPanel, allStudents);

        StopCoroutine(DelayAnimationIn(delay));
    }

    /// <summary>
    /// Fires the out trigger after two end-of-frame waits following the close click.
    /// </summary>
    private IEnumerator DelayAnimationOutForFrame() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        anim.SetTrigger("AnimationOut");
        StopCoroutine(DelayAnimationOutForFrame());
    }

    /// <summary>
    /// The two end-of-frame waits let the FillItem coroutines, which wait one, build entry 0 first,
    /// because its first child is the image source for the detail panel. The list is then placed at
    /// x -500, y 0 and FakeElastic is attached; with a bottom limit of 630, y 0 is raised to 630 on
    /// the next frame.
    /// </summary>
    private IEnumerator DelaySelectCharacter<T>(List<T> listOfItems) {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // listOfItems must be non-empty, or indexing element 0 throws.
        SetSelectedCharacterContainer<T>(itemTemp, itemContainer, listOfItems[0], true);
        StopCoroutine(DelaySelectCharacter(listOfItems));

        Vector3 locPosTmp = new Vector3(-500f, 0f, 0f);
        listOfItemsObj.GetComponent<RectTransform>().localPosition = new Vector3(locPosTmp.x, 0f, locPosTmp.z);

        // Removing before adding keeps a single FakeElastic in the updater across tab switches.
        updater -= FakeElastic;
        updater += FakeElastic;
    }

    #endregion


    #region Listeners
    /// <summary>
    /// rootObj is the list entry whose button was clicked; its content is copied into
    /// itemContainer.
    /// </summary>
    private void OnCharacterButtonClick<T>(GameObject rootObj, T itemConfig) {
        SetSelectedCharacterContainer<T>(rootObj, itemContainer, itemConfig);
    }
    #endregion

    #region UI Buttons
    /// <summary>
    /// The tab handlers reuse allStudents and allTeachers as sorted at open; only the list entries
    /// are rebuilt.
    /// </summary>
    public void OnClickTabStudents() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        patronButton.interactable = false;
        patronTitleDisable.enabled = true;
        patronTitleEnable.enabled = false;
        watcherButton.interactable = true;
        watcherTitleDisable.enabled = false;
        watcherTitleEnable.enabled = true;
        this.AddItemsInPanel<PatronConfigData>(scrollGridPanel, allStudents);
    }

    public void OnClickTabTeachers() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        patronButton.interactable = true;
        patronTitleDisable.enabled = false;
        patronTitleEnable.enabled = true;
        watcherButton.interactable = false;
        watcherTitleDisable.enabled = true;
        watcherTitleEnable.enabled = false;
        this.AddItemsInPanel<WatcherConfigData>(scrollGridPanel, allTeachers);
    }

    /// <summary>
    /// Empties the list itself rather than parentTemp, which is set only by AddItemsInPanel, so
    /// closing before the grid was filled works too.
    /// </summary>
    public void OnClickClose() {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);

        // Images go back to the holder before the entries are destroyed, and the out animation is
        // triggered two frames later.
        RemoveImagesInChildrenFromPanel(listOfItemsObj);
        RemoveChildrenFromPanel(listOfItemsObj);
        StartCoroutine(DelayAnimationOutForFrame());
    }

    #endregion

}
