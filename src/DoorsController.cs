/*
 * Builds a scrolling corridor of door prefabs from the "CorridorDoors" item group. It steps this
 * object's own transform along x by DoorsOffset with Go tweens, driven by arrow-button signals or
 * the end of a drag. Taps are raycast into _doors to find the tapped door's config. A door that is
 * both in _unlockedDoorsConfigDatas and unlocked in mapStateModel leads through LevelLoader to the
 * map or first level; any other door opens the unlock popup. The swipe and tap flags, flipped by
 * scene-loading, popup and tutorial signals, gate input, and _movingFinished blocks a new swipe
 * until the running tween ends.
 */
using System;
using TabTale;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Linq.Expressions;

public class DoorsController : TabTale.GameView
{
    public enum UnlockingType { GRADUATING_CAPS, IAP };

    /// <summary>
    /// Spacing in world units between neighbouring doors and the step of each move, so the k-th
    /// door spawns k × DoorsOffset from the first.
    /// </summary>
    [Range(0, 10)]
    public float DoorsOffset = 7f;
    [Range(0, 10)]
    private float _cloudsOffset = 8.1f;
    /// <summary>
    /// Speed and MaxSpeed only set the default move time, MaxSpeed - Speed, which is 0.5 s with 2
    /// and 2.5.
    /// </summary>
    [Range(1, 5)]
    public float Speed = 2f;
    public float MaxSpeed = 2.5f;
    /// <summary>
    /// Background width per door, used by StretchElement; e.g. 4 doors give a scale x of 4 × 7.5 =
    /// 30.
    /// </summary>
    public float WidthScaleFactorPerDoor = 7.5f;
    public Transform DoorsParent;
    public Button LeftButton;
    public Button RighButton;
    public Transform Background;
    public Vector3 WatcherPosition = new Vector3(0.28f, -0.8f, -11f);
    public Vector3 WatcherScale = new Vector3(0.7f, 0.7f, 0.7f);

    /// <summary>
    /// Scratch vector reused by StretchElement, LoadDoors and Move. In LoadDoors it carries the
    /// next door's spawn position across iterations, so nothing may overwrite it inside that loop.
    /// </summary>
    private Vector3 _moveVector = Vector3.zero;
    /// <summary>
    /// Largest x this object may reach, (doors - 1) × DoorsOffset. With 4 doors and offset 7 it is
    /// 21, and at x 21 the right swipe and arrow turn off.
    /// </summary>
    private float _maxRightOffset;
    private float _duration;
    private float _swipeOffset;
    private bool _swipeLeftEnabled = true;
    private bool _swipeRightEnabled = true;
    /// <summary>
    /// True while no move tween runs. It is cleared when a move starts and set again only by
    /// EnableButtons, so a drag that ends mid-move is ignored.
    /// </summary>
    private bool _movingFinished = true;
    private bool _startCheckNextDoorCorridorTutorial = false;
    private bool _startClickOnFirstDoorCorridorTutorial = false;
    /// <summary>
    /// Config for the position tween, cleared and refilled on each Move; bubble tweens use their
    /// own local configs.
    /// </summary>
    private GoTweenConfig _tweenConfig;
    private List<ItemConfigData> _doorsConfigData = new List<ItemConfigData>();
    private List<ItemConfigData> _unlockedDoorsConfigDatas = new List<ItemConfigData>();
    private GameObject _loadedAsset = null, _createdGameObject = null;
    private RaycastHit _hit;
    private Ray _ray;
    /// <summary>
    /// Maps each spawned door root transform to its config. OnShortTap looks up the hit collider's
    /// transform, so a door is tappable only through a collider on its root object.
    /// </summary>
    private Dictionary<Transform, ItemConfigData> _doors;
    /// <summary>
    /// Warning bubbles in door order, one per door that has a WatcherHolder. They are indexed by
    /// _currentDoorIndex, which lines up with the doors only while every door has a holder.
    /// </summary>
    private List<GameObject> _watcherDoorBubbles;
    private Transform _watcherHolderTransform;
    private ItemConfigData _currentDoorConfigData;
    private string _watcherPrefabPath = string.Empty;
    private List<string> _watchers = new List<string>();
    private GameObject _watcherWarning;
    /// <summary>
    /// Loop counters shared by LoadDoors and Move; each loop resets them before use.
    /// </summary>
    private int i = 0;
    private int j = 0;
    /// <summary>
    /// Door under the view, derived from x by CalculateCurrentDoorIndex and refreshed at the start
    /// and end of each move.
    /// </summary>
    private int _currentDoorIndex = 0;
    private float _currentDoorIndexf = 0;
    private float _currentSwipeSpeed = 1000;
    private float _maxSwipeSpeed = 5000;
    /// <summary>
    /// Both input flags start off; OnLastAdditiveSceneLoaded turns them on once the scene sequence
    /// has loaded.
    /// </summary>
    private bool _swipeEnabled = false;
    private bool _tapEnabled = false;

    [Inject]
    public ItemServices ItemServices { get; set; }
    [Inject]
    public ItemGroupConfigModel ItemGroupConfigModel { get; set; }
    [Inject]
    public LastAdditiveSceneLoaded lastAdditiveSceneLoaded { get; set; }
    [Inject]
    public StartScenesSequenceLoading startScenesSequenceLoading { get; set; }
    [Inject]
    public ShopOpenedSignal shopOpenedSignal { get; set; }
    [Inject]
    public ShopClosedSignal shopClosedSignal { get; set; }
    [Inject]
    public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }
    [Inject]
    public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }
    [Inject]
    public UnlockDoorModalPopupStarted unlockDoorModalPopupStarted { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    [Inject]
    public ProgressStateModel ProgressStateModel { get; set; }
    [Inject]
    public UnlockDoorModalPopupAnimOutFinished unlockDoorModalPopupAnimOutFinished { get; set; }
    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public CorridorDoorUnlocked corridorDoorUnlocked { get; set; }
    [Inject]
    public LeftCorridorArrowButtonClick LeftCorridorArrowButtonClick { get; set; }
    [Inject]
    public RightCorridorArrowButtonClick RightCorridorArrowButtonClick { get; set; }
    [Inject]
    public LeftCorridorArrowButtonChanged LeftCorridorArrowButtonChanged { get; set; }
    [Inject]
    public RightCorridorArrowButtonChanged RightCorridorArrowButtonChanged { get; set; }
    [Inject]
    public CheckNextDoorTutorialInCorridorStart CheckNextDoorTutorialInCorridorStart { get; set; }
    [Inject]
    public CheckNextDoorTutorialInCorridorFinished CheckNextDoorTutorialInCorridorFinished { get; set; }
    [Inject]
    public TutorialClickOnFirstDoorInCorridorStart TutorialClickOnFirstDoorInCorridorStart { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }
    [Inject]
    public IBillingService billingService { get; set; }
    [Inject]
    public GeneralServices generalServices { get; set; }

    #region Lifecycle

    protected override void Start()
    {
        base.Start();

        // Refreshes corridor door state in the services before the config is read and the unlocked
        // list is built.
        generalServices.RefreshCorridorDoors();

        // OnEnable has already run FillUnlockedDoorsList, but on the first enable the config list
        // is still empty, so Start rebuilds both lists here.
        _unlockedDoorsConfigDatas.Clear();
        _doorsConfigData.Clear();

        _tweenConfig = new GoTweenConfig();
        _doors = new Dictionary<Transform, ItemConfigData>();
        ItemGroupConfigData itemGroupConfigData = ItemGroupConfigModel.GetConfig("CorridorDoors");

        if (itemGroupConfigData != null)
        {
            // Sorted ascending. The same list instance goes to LoadDoors, which strips PackCost
            // entries from it, so afterwards its indices match door positions.
            _doorsConfigData = this.ItemServices.GetSortedListItem(itemGroupConfigData, global::ItemServices.SortOrder.ASC);
            FillUnlockedDoorsList();
            LoadDoors(_doorsConfigData);
            // Uses the child count after spawning, so every child of DoorsParent counts toward the
            // scroll range.
            _maxRightOffset = (this.DoorsParent.childCount - 1) * DoorsOffset;
            StretchElement(this.Background);
        }
        else
        {
            Debug.LogError("GLD error: can't found group item \"CorridorDoors\" with configs for all doors in Corridor scene!!");
            // Returns before any listener is registered, leaving the corridor without doors.
            return;
        }

        this.shopOpenedSignal.AddListener(OnShopOpenedSignal);
        this.shopClosedSignal.AddListener(OnShopClosedSignal);
        this.characterSelectionOpenedSignal.AddListener(OnCharacterSelectionOpenedSignal);
        this.characterSelectionClosedSignal.AddListener(OnCharacterSelectionClosedSignal);
        this.unlockDoorModalPopupAnimOutFinished.AddListener(OnUnlockDoorModalPopupAnimOutFinished);

        this.LeftCorridorArrowButtonClick.AddListener(OnLeftCorridorArrowButtonClick);
        this.RightCorridorArrowButtonClick.AddListener(OnRightCorridorArrowButtonClick);

        this.modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);

        this.billingService.purchasesRestoredSignal.AddListener(OnPurchasesRestoredSignal);

        // Check-next-door tutorial: slides one door to the right over 2 s with swiping off. While
        // the flag stays set, OnComplete dispatches the tutorial's start signal after each
        // finished move.
        if (this.mapStateModel.IsTutorialGoToCorridorShown() && !this.mapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            _startCheckNextDoorCorridorTutorial = true;
            _movingFinished = false;
            _swipeEnabled = false;
            Move(DoorsOffset, 2);
            // With every door unlocked or the all-classes item owned, the tutorial is marked shown
            // at once, though the slide and the flag still go ahead.
            if (this.mapStateModel.NumOfUnlockedDoors() >= _doorsConfigData.Count || this.inventoryStateModel.HasItem("AllClassesUnlockCost"))
            {
                this.mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
            }
        }

        // Owning the all-classes item marks the tutorial shown even when the go-to-corridor
        // tutorial has not been seen.
        if (!this.mapStateModel.IsTutorialCheckNextDoorInCorridorShown() && this.inventoryStateModel.HasItem("AllClassesUnlockCost"))
        {
            this.mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
        }
        
        if (!this.mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            // Only records that the first-door tutorial is pending; OnLastAdditiveSceneLoaded
            // starts it and ClickOnDoor ends it.
            _startClickOnFirstDoorCorridorTutorial = true;
        }
    }

    private void StretchElement(Transform element)
    {
        if (element != null)
        {
            // Scales the background to n × WidthScaleFactorPerDoor and centres it at (n - 1) ×
            // WidthScaleFactorPerDoor / 2. With 4 doors and 7.5, that is scale 30 at x 11.25.
            _moveVector = element.localScale;
            _moveVector.x = this.DoorsParent.childCount * WidthScaleFactorPerDoor;
            element.localScale = _moveVector;

            _moveVector = element.position;
            _moveVector.x = (this.DoorsParent.childCount - 1) * (WidthScaleFactorPerDoor / 2);
            element.position = _moveVector;

            // Tiles the first material's texture once per door so the pattern repeats instead of
            // stretching with the scale.
            element.GetComponent<MeshRenderer>().materials[0].mainTextureScale = new Vector2(this.DoorsParent.childCount, 1);
        }
    }

    private void FillUnlockedDoorsList()
    {
        // Appends without clearing, so callers that want a fresh list clear it first, as Start and
        // CheckAllDoors do; only ItemType.Item entries are considered.
        for (int i = 0; i < _doorsConfigData.Count; i++)
        {
            if (_doorsConfigData[i].itemType.Equals(ItemType.Item))
            {
                if (i > 0)
                {
                    // A later door qualifies if mapStateModel has it unlocked, or if the caps
                    // picked for it reach its cap cost (e.g. 5 picked against a cost of 5). The
                    // caps case adds it here without marking it unlocked in mapStateModel, so
                    // ClickOnDoor still opens the unlock popup for it.
                    if (this.mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id) || (!_unlockedDoorsConfigDatas.Contains(_doorsConfigData[i]) && this.mapStateModel.CountPickedHardCurrenciesForDoor(_doorsConfigData[i].id) >= this.ItemServices.GetCapsCostForUnlockingCorridorDoor(_doorsConfigData[i].id)))
                    {
                        _unlockedDoorsConfigDatas.Add(_doorsConfigData[i]);
                    }
                }
                else
                {
                    // When entry 0 is an Item it is listed and, if missing, recorded as unlocked
                    // in mapStateModel, so the first door can be entered from the start.
                    _unlockedDoorsConfigDatas.Add(_doorsConfigData[i]);

                    if (!this.mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id))
                    {
                        this.mapStateModel.AddToUnlockedDoors(_doorsConfigData[i].id);
                    }
                }
            }
        }
    }

    private void LoadDoors(List<ItemConfigData> doors)
    {
        _watcherDoorBubbles = new List<GameObject>();

        string path = string.Empty;

        // Walks backwards so RemoveAt does not skip the entry that shifts into the removed slot;
        // the caller's list is changed as well.
        for (i = doors.Count - 1; i >= 0; i--)
        {
            if (doors[i].itemType.Equals(ItemType.PackCost))
            {
                doors.RemoveAt(i);
            }
        }

        for (i = 0; i < doors.Count; i++)
        {
            // Watcher names are collected per door, but path keeps its last value, so a door
            // without a prefabPath asset reuses the previous door's prefab.
            _watchers.Clear();
            for (j = 0; j < doors[i].assets.Count; j++)
            {
                if (doors[i].assets[j].id == ("prefabPath"))
                {
                    path = doors[i].assets[j].value;
                }

                if (doors[i].assets[j].id == ("watcherPrefabPath"))
                {
                    _watcherPrefabPath = doors[i].assets[j].value;
                }

                if (doors[i].assets[j].id == ("watcherPrefabName"))
                {
                    _watchers.Add(doors[i].assets[j].value);
                }
            }

            if (path != string.Empty)
            {
                _loadedAsset = Resources.Load(path) as GameObject;

                // The first door spawns at its prefab's own position and each later door
                // DoorsOffset further along x, e.g. 0, 7, 14 for a prefab at x 0.
                if (i == 0)
                {
                    _moveVector = _loadedAsset.transform.position;
                }

                _createdGameObject = GameObject.Instantiate(_loadedAsset, _moveVector, _loadedAsset.transform.rotation) as GameObject;
                _createdGameObject.transform.parent = this.DoorsParent.transform;
                _createdGameObject.name = doors[i].name;
                _doors.Add(_createdGameObject.transform, doors[i]);
                _moveVector.x += DoorsOffset;

                _watcherHolderTransform = _createdGameObject.transform.Find("WatcherHolder");

                if (_watcherHolderTransform != null)
                {
                    // Appends a randomly chosen watcher name to the base path; integer
                    // Random.Range excludes its upper bound, so any listed name can be picked.
                    _watcherPrefabPath += _watchers[UnityEngine.Random.Range(0, _watchers.Count)];
                    // The bubble starts hidden and is shown by OnComplete when the view stops at a
                    // locked door.
                    _watcherWarning = _createdGameObject.transform.Find("WarningHolder").Find("Bubble").gameObject;
                    _watcherWarning.SetActive(false);
                    _watcherDoorBubbles.Add(_watcherWarning);
                    LoadWatcher(_watcherHolderTransform, _watcherPrefabPath);
                }
            }
        }
    }

    private void LoadWatcher(Transform watcherHolderTransform, string watcherPrefabPath)
    {
        _loadedAsset = Resources.Load(watcherPrefabPath) as GameObject;
        // A failed load is skipped, leaving the holder empty; otherwise the watcher is parented
        // and given the inspector's local position and scale.
        if (_loadedAsset != null)
        {
            _createdGameObject = GameObject.Instantiate(_loadedAsset);
            _createdGameObject.transform.parent = watcherHolderTransform;
            _createdGameObject.transform.localPosition = WatcherPosition;
            _createdGameObject.transform.localScale = WatcherScale;
        }
    }

    /// <summary>
    /// Moves the view by offset along x. A duration of 0 means MaxSpeed - Speed (0.5 s with the
    /// defaults).
    /// </summary>
    private void Move(float offset, float duration = 0)
    {
        // Hides all bubbles immediately, then shrinks the bubble of the door being left over 0.2
        // s.
        for (i = 0; i < _watcherDoorBubbles.Count; i++)
        {
            _watcherDoorBubbles[i].SetActive(false);
        }

        if (_currentDoorIndex < _watcherDoorBubbles.Count)
        {
            // The index is computed from the position before the move, so it names the door being
            // left.
            CalculateCurrentDoorIndex();

            GoTweenConfig _tweenConfig = new GoTweenConfig();
            _tweenConfig.scale(new Vector3(0, 0, 0)).setEaseType(GoEaseType.QuartInOut).onComplete(OnBubbleHideFinished);
            Go.to(_watcherDoorBubbles[_currentDoorIndex].transform, 0.2f, _tweenConfig);
        }

        // Arrow availability comes from the starting x and is sent with false; EnableButtons later
        // sends the final state with true.
        this.LeftCorridorArrowButtonChanged.Dispatch(base.gameObject.transform.position.x > 0, false);
        this.RightCorridorArrowButtonChanged.Dispatch(base.gameObject.transform.position.x < _maxRightOffset, false);

        _moveVector = base.gameObject.transform.position;
        _moveVector.x += offset;

        // The tutorial passes 2 s and swipes pass 0.5 s, while arrow clicks pass 0 and so get
        // MaxSpeed - Speed.
        _duration = duration == 0 ? MaxSpeed - Speed : duration;

        // Clearing drops the previous target and callback before the new position and OnComplete
        // are set on the reused config.
        _tweenConfig.clearProperties();
        _tweenConfig.position(_moveVector).setEaseType(GoEaseType.QuartInOut).onComplete(OnComplete);
        Go.to(base.gameObject.transform, _duration, _tweenConfig);
    }

    public void OnLeftCorridorArrowButtonClick()
    {
        this.soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // Clearing the flag makes a drag that ends during this tween be ignored; the step is one
        // DoorsOffset with the default duration.
        _movingFinished = false;
        Move(-DoorsOffset, 0);
    }

    public void OnRightCorridorArrowButtonClick()
    {
        this.soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        _movingFinished = false;
        Move(DoorsOffset, 0);
    }

    private void CalculateCurrentDoorIndex()
    {
        // Divides x by DoorsOffset and truncates toward zero: x 14 with offset 7 gives 2, but x
        // 13.9 gives 1, so the index is exact only when moves end on multiples of the offset.
        if (base.gameObject.transform.position.x != 0)
        {
            _currentDoorIndexf = base.gameObject.transform.position.x / DoorsOffset;
            _currentDoorIndex = (int)_currentDoorIndexf;
        }
        else
        {
            _currentDoorIndex = 0;
        }
    }

    private void OnComplete(AbstractGoTween tween)
    {
        CalculateCurrentDoorIndex();

        EnableButtons();

        // The bubble appears only for a door still locked in mapStateModel and grows to full scale
        // over 0.5 s. Indexing _doorsConfigData relies on LoadDoors having removed the PackCost
        // entries.
        if (_currentDoorIndex < _watcherDoorBubbles.Count && !this.mapStateModel.DoorIsUnlocked(_doorsConfigData[_currentDoorIndex].id))
        {
            _watcherDoorBubbles[_currentDoorIndex].SetActive(true);

            GoTweenConfig _tweenConfig = new GoTweenConfig();
            _tweenConfig.scale(new Vector3(1, 1, 1)).setEaseType(GoEaseType.QuartInOut);
            Go.to(_watcherDoorBubbles[_currentDoorIndex].transform, 0.5f, _tweenConfig);
        }

        if (_startCheckNextDoorCorridorTutorial)
        {
            // Dispatched after every finished move while the flag is set; OnCorridorDoorUnlocked
            // clears it.
            this.CheckNextDoorTutorialInCorridorStart.Dispatch();
        }
    }

    private void OnBubbleHideFinished(AbstractGoTween tween)
    {
        // Runs when the 0.2 s shrink ends. With move times of 0.5 s or more, OnComplete has not
        // yet updated _currentDoorIndex, so it still names the door being left.
        if (_watcherDoorBubbles[_currentDoorIndex].activeSelf)
        {
            _watcherDoorBubbles[_currentDoorIndex].SetActive(false);
        }
    }

    private void EnableButtons()
    {
        _movingFinished = true;

        // At x 0 the left swipe and arrow are off, and at x equal to _maxRightOffset the right
        // ones are off.
        _swipeLeftEnabled = base.gameObject.transform.position.x > 0;
        _swipeRightEnabled = base.gameObject.transform.position.x < _maxRightOffset;

        this.LeftCorridorArrowButtonChanged.Dispatch(base.gameObject.transform.position.x > 0, true);
        this.RightCorridorArrowButtonChanged.Dispatch(base.gameObject.transform.position.x < _maxRightOffset, true);
    }

    private void GoToMap()
    {
        // The chosen door's config reaches LevelLoader through a static field before either load.
        LevelLoader.doorConfigData = _currentDoorConfigData;

        // The map loads unless the door is null or has index 1 and LoadMapAfterFirstLevel returns
        // false; in that case the first level starts directly.
        if ((_currentDoorConfigData != null && _currentDoorConfigData.index != 1) || LevelLoader.Loader.LoadMapAfterFirstLevel())
        {
            LevelLoader.LoadMap();
        }
        else
        {
            LevelLoader.Loader.matchStateModel.StartMatchInLevel(LevelLoader.Loader.firstLevelName);
            LevelLoader.LoadLevel();
        }
    }
    #endregion
    public void ClickOnDoor()
    {
        this.soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        // Any door tap ends the first-door tutorial and turns swiping on, whichever door it was.
        if (_startClickOnFirstDoorCorridorTutorial)
        {
            _swipeEnabled = true;
            this.mapStateModel.SetTutorialClickOnFirstDoorInCorridorShown();
            _startClickOnFirstDoorCorridorTutorial = false;
        }

        // Entering needs both the local list and mapStateModel, so a door that only qualified by
        // picked caps opens the unlock popup instead.
        if (_unlockedDoorsConfigDatas.Contains(_currentDoorConfigData) && this.mapStateModel.DoorIsUnlocked(_currentDoorConfigData.id))
        {
            analytics.ClassEnteredEvent(_currentDoorConfigData.id);
            GoToMap();
        }
        else
        {
            // Input stays off until the popup's out-animation ends and
            // OnUnlockDoorModalPopupAnimOutFinished turns it back on.
            _swipeEnabled = false;
            _tapEnabled = false;
            var modal = new AppModalHandle("Prefabs/Popup/UnlockDoor", IModalMaskType.Masked);
            modalityManager.Add(modal, true, false);
            // The popup receives the tapped door and the last entry appended to the unlocked list.
            this.unlockDoorModalPopupStarted.Dispatch(_currentDoorConfigData, _unlockedDoorsConfigDatas[_unlockedDoorsConfigDatas.Count -1 ]);
        }
    }

    private void SetVisibilityForCamera(bool visibility)
    {
        // Deactivating fires OnDisable, which removes the gesture and scene listeners. The shop
        // and character-selection listeners are added in Start and removed in OnDestroy, so their
        // close signals still arrive to reactivate the object.
        this.gameObject.SetActive(visibility);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Gesture handlers are added here and removed in OnDisable, so input is handled only while
        // the corridor is active.
        IT_Gesture.onDraggingEndE += OnDraggingEndE;
        IT_Gesture.onShortTapE += OnShortTap;

        this.lastAdditiveSceneLoaded.AddListener(OnLastAdditiveSceneLoaded);
        this.startScenesSequenceLoading.AddListener(OnStartScenesSequenceLoading);

        this.corridorDoorUnlocked.AddListener(OnCorridorDoorUnlocked);

        // Refills from the config so that doors unlocked while the object was inactive are listed;
        // on the first enable the config list is still empty.
        FillUnlockedDoorsList();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        IT_Gesture.onShortTapE -= OnShortTap;
        IT_Gesture.onDraggingEndE -= OnDraggingEndE;

        this.lastAdditiveSceneLoaded.RemoveListener(OnLastAdditiveSceneLoaded);
        this.startScenesSequenceLoading.RemoveListener(OnStartScenesSequenceLoading);

        this.corridorDoorUnlocked.RemoveListener(OnCorridorDoorUnlocked);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.shopOpenedSignal.RemoveListener(OnShopOpenedSignal);
        this.shopClosedSignal.RemoveListener(OnShopClosedSignal);
        this.characterSelectionOpenedSignal.RemoveListener(OnCharacterSelectionOpenedSignal);
        this.characterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);
        this.unlockDoorModalPopupAnimOutFinished.RemoveListener(OnUnlockDoorModalPopupAnimOutFinished);

        this.LeftCorridorArrowButtonClick.RemoveListener(OnLeftCorridorArrowButtonClick);
        this.RightCorridorArrowButtonClick.RemoveListener(OnRightCorridorArrowButtonClick);

        this.modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);

        this.billingService.purchasesRestoredSignal.RemoveListener(OnPurchasesRestoredSignal);
    }

    #region Touch
    private void OnShortTap(Vector2 pos)
    {
        // Taps are ignored while a modal is up or before tap input is enabled.
        if (this.modalityManager.IsModalPresent)
        {
            return;
        }

        if (!_tapEnabled)
        {
            return;
        }

        _ray = Camera.main.ScreenPointToRay(pos);

        if (Physics.Raycast(_ray, out _hit, Mathf.Infinity))
        {
            // Only a hit on a door root sets _currentDoorConfigData; other hits leave it
            // unchanged.
            if (_doors.ContainsKey(_hit.collider.transform))
            {
                _doors.TryGetValue(_hit.collider.transform, out _currentDoorConfigData);
                this.ClickOnDoor();
            }
        }
    }

    private void OnDraggingEndE(DragInfo dragInfo)
    {
        if (this.modalityManager.IsModalPresent)
        {
            return;
        }

        if (!_swipeEnabled)
        {
            return;
        }

        if (_movingFinished)
        {
            // The flag is cleared at once, so further drag ends are ignored until EnableButtons
            // runs.
            _movingFinished = false;
            // Dragging left (negative delta) steps the view by +DoorsOffset, and dragging right
            // steps it back.
            _swipeOffset = dragInfo.delta.x < 0 ? DoorsOffset : -DoorsOffset;
            _duration = 0.5f;
            if ((_swipeOffset < 0 && _swipeLeftEnabled) || (_swipeOffset > 0 && _swipeRightEnabled))
            {
                Move(_swipeOffset, _duration);
            }
            else
            {
                // At an end the move is skipped, and EnableButtons restores _movingFinished so
                // later swipes are not blocked.
                EnableButtons();
            }
        }
    }
    #endregion

    #region Events handlers

    private void OnLastAdditiveSceneLoaded()
    {
        // Input turns on once the scene sequence finishes; a pending first-door tutorial keeps
        // swiping off until a door is tapped.
        _swipeEnabled = true;
        _tapEnabled = true;
        this.LeftCorridorArrowButtonChanged.Dispatch(false, true);
        this.RightCorridorArrowButtonChanged.Dispatch(true, true);

        if (_startClickOnFirstDoorCorridorTutorial)
        {
            _swipeEnabled = false;
            this.TutorialClickOnFirstDoorInCorridorStart.Dispatch();
        }

        // Recomputes arrow and swipe state from the real position, replacing the fixed left-off,
        // right-on state sent above.
        EnableButtons();

    }

    private void OnStartScenesSequenceLoading()
    {
    }

    private void OnShopOpenedSignal()
    {
        SetVisibilityForCamera(false);
    }

    private void OnShopClosedSignal()
    {
        SetVisibilityForCamera(true);
    }

    private void OnCharacterSelectionOpenedSignal()
    {
        SetVisibilityForCamera(false);
    }

    private void OnCharacterSelectionClosedSignal()
    {
        SetVisibilityForCamera(true);
    }

    private void OnUnlockDoorModalPopupAnimOutFinished()
    {
        _swipeEnabled = true;
        _tapEnabled = true;
    }

    private void OnModelSyncCompletedSignal()
    {
        // After a model sync the view enters the current door if it is unlocked, and otherwise
        // reloads the corridor.
        if (_currentDoorConfigData != null && this.mapStateModel.DoorIsUnlocked(_currentDoorConfigData.id))
        {
            GoToMap();
        }
        else
        {
            LevelLoader.LoadCorridor();
        }
    }

    private void OnCorridorDoorUnlocked(ItemConfigData unlockData, UnlockingType type)
    {
        if (type == UnlockingType.GRADUATING_CAPS)
        {
            // Cap unlocks charge the HARD cost of _currentDoorConfigData, with the last matching
            // cost winning and 0 if none match. The same amount comes off both the GraduationCap
            // inventory and the HARD currency.
            int hardPriceCost = 0;
            int userCurrency = this.currencyStateModel.GetCurrency(Currency.HARD).value;

            for (int i = 0; i < _currentDoorConfigData.costs.Count; i++)
            {
                if (_currentDoorConfigData.costs[i].type == CostType.HARD_CURRENCY && _currentDoorConfigData.costs[i].key == "HARD")
                {
                    hardPriceCost = _currentDoorConfigData.costs[i].value;
                }
            }

            this.mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
            this.inventoryStateModel.DecreaseQuantity("GraduationCap", hardPriceCost);
            this.currencyStateModel.DecreaseCurrency(Currency.HARD, hardPriceCost);
        }
        else if (type == UnlockingType.IAP)
        {
            // IAP unlocks add the bought door to the list and then refill it from the model.
            _unlockedDoorsConfigDatas.Add(unlockData);
            FillUnlockedDoorsList();
        }

        // Static flag read by the shop popup.
        ModalPopupShop.reloadShop = true;

        // Both unlock paths record the door in mapStateModel, which ClickOnDoor and OnComplete
        // read.
        if (!this.mapStateModel.DoorIsUnlocked(unlockData.id))
        {
            this.mapStateModel.AddToUnlockedDoors(unlockData.id);
        }

        if (_startCheckNextDoorCorridorTutorial)
        {
            // Ends the check-next-door tutorial and shrinks the current door's bubble.
            _startCheckNextDoorCorridorTutorial = false;
            this.mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
            CalculateCurrentDoorIndex();
            GoTweenConfig _tweenConfig = new GoTweenConfig();
            _tweenConfig.scale(new Vector3(0, 0, 0)).setEaseType(GoEaseType.QuartInOut).onComplete(OnBubbleHideFinished);
            Go.to(_watcherDoorBubbles[_currentDoorIndex].transform, 0.2f, _tweenConfig);
        }

        // Analytics and GoToMap use _currentDoorConfigData, the last tapped door, not unlockData.
        analytics.ClassEnteredEvent(_currentDoorConfigData.id);

        GoToMap();
    }

    private void OnPurchasesRestoredSignal(bool done)
    {
        // Static flag telling the shop popup to refresh after restored purchases.
        ModalPopupShop.refreshAfterPurchasesRestored = true;
        CheckAllDoors();
    }

    private void CheckAllDoors()
    {
        Debug.LogError("+++ DoorsController OnPurchasesRestoredSignal");
        generalServices.RefreshCorridorDoors();
        // With more than one door unlocked, both corridor tutorials are marked shown and swiping
        // turns on.
        if (this.mapStateModel.NumOfUnlockedDoors() > 1 && !this.mapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            this.mapStateModel.SetTutorialGoToCorridorShown();
            this.mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
            _swipeEnabled = true;
        }

        // The list is cleared before refilling, so restored unlocks replace the old entries.
        _unlockedDoorsConfigDatas.Clear();
        FillUnlockedDoorsList();
    }

    #endregion
}
