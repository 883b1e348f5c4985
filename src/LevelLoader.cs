/*
 * Changes scenes through one persistent loader object. A static entry point picks the corridor,
 * map or level scene list and loads the "Load" scene first. If that scene is listed in
 * MaskedScenes, the list's first entry follows as the main scene, then every other entry is added
 * on top, one at a time. A per-frame delegate polls the running AsyncOperation and widens the
 * loading bar, which is cut into equal shares, one per step. The same object works out a map's
 * first and last level indexes, keeps the persisted rate-us flag and plays the intro video.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using Dict = System.Collections.Generic.Dictionary<string, string>;
using TabTale;

public class LevelLoader : GameView
{
    /// <summary>
    /// Single live instance, set in Awake. Every static method reaches the loader through it, so
    /// they throw if no loader exists yet.
    /// </summary>
    public static LevelLoader Loader = null;

    public static string[] Tips = new string[]{
        "Cheating beats learning 11:1 ...",
        "All A+'s and no cheating makes Tom a dull boy.",
        "Exam's wait for no student!",
        "Preparing tests...",
        "Grading students..."

    };
        
    /// <summary>
    /// Name of the level being played; LoadCorridorAfterWinOnLevel compares it with the last level
    /// name of the current door.
    /// </summary>
    public static string levelName = String.Empty;
    /// <summary>
    /// Number of levels per map door; turns a door index into a range of level indexes.
    /// </summary>
    public static int LevelsPerMap = 20;

    /// <summary>
    /// Scenes that keep the loading panel up when they load, and after whose load the main scene is
    /// started.
    /// </summary>
    public List<String> MaskedScenes = new List<string>();
    /// <summary>
    /// Each of these lists holds the main scene first and the scenes to add on top of it after
    /// that; StartLoading picks one.
    /// </summary>
    public List<string> CorridorScenes = new List<string>();
    public List<string> MapScenes = new List<string>();
    public List<string> LevelScenes = new List<string>();
    private delegate void Updater();

    /// <summary>
    /// Door whose level range is being asked about; while it is null the range falls back to 0 and
    /// 20.
    /// </summary>
    public static  ItemConfigData doorConfigData;
    [HideInInspector]
    public List<AppModalView>  ActiveModals;
    [HideInInspector]
    public AppModalView LastOpenedModal;
    /// <summary>
    /// Additive scenes still to load for the current change, in order; each entry leaves only when
    /// its load finishes.
    /// </summary>
    private List<string> _additiveScenes = new List<string>();

    public Transform loadingPanel;
    public RectTransform tipPanel;

    public Text progress;
    public Text tip;
    public Text loadingLabel;

    public GameObject loadingBar;
    public Image loadingAmountImage;
    [HideInInspector]
    public bool isClickedOnCloseButtonOnEndScreen;


    private enum SceneForLoad { CORRIDOR, MAP, GAME }
    [HideInInspector]
    public bool allowCrossPromotion;

    /// <summary>
    /// Start of the current step's share of the bar, a fraction from 0 to 1.
    /// </summary>
    public float offset;
    private bool _isMainScene;
    /// <summary>
    /// Scene whose load is in progress; CheckAsyncOperationProgress tests it against the queue and
    /// MaskedScenes to choose the next step.
    /// </summary>
    public string toLoad;
    /// <summary>
    /// Run every frame by Update; it holds Empty while idle and CheckAsyncOperationProgress while a
    /// load runs.
    /// </summary>
    private Updater updater;
    private IModalHandle _handler;
    private RectTransform fillAmountRectTransform;
    private int _startingLevelIndex;
    private float _progressBarAmount;
    private bool _isAdditiveUiScene;
    public int neverShowRateUs;

    [Inject]
    public RequestInterstitialSignal requestInterstitialSignal { get; set; }

    [Inject]
    public InterstitialChecker interstitialChecker { get; set; }

    [Inject]
    public TabTale.Publishing.ILocationManager iLocManager { get; set; }

    [Inject]
    public LocationLoadedSignal locationLoadedSignal { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public LevelStateModel levelStateModel { get; set; }

    [Inject]
    public MatchStateModel matchStateModel { get; set; }

    [Inject]
    public InterstitialDoneSignal interstitialDoneSignal { get; set; }

    [Inject]
    public ISocialService socialService { get; set; }

    [Inject]
    public LastAdditiveSceneLoaded lastAdditiveSceneLoaded { get; set; }

    [Inject]
    public StartScenesSequenceLoading startScenesSequenceLoading { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public IAudience audience { get; set; }

    [Inject]
    public ServerTime serverTime { get; set; }

    /// <summary>
    /// Bar width at a full load; the fill width is this value times the progress fraction.
    /// </summary>
    private float maxFillAmount = 672f;
    private int _lastLevelIndex = 20;
    /// <summary>
    /// Share of the bar per step, set to 1 / (2 + additive count): one share for the loading scene,
    /// one for the main scene and one per additive scene.
    /// </summary>
    private float _divider = 0.5f;

    private String _currentMainScene = String.Empty;
    private List<String> _workingSceneList = new List<String>();


    /// <summary>
    /// Keeps the first loader and destroys later copies, so the scene lists and loading UI live
    /// across scene changes; the updater starts idle.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (Loader == null) { Loader = this; }
        if (Loader != this) { Destroy(gameObject); }
        DontDestroyOnLoad(gameObject);
        updater = Empty;
        LoadTips();
    }


    protected override void Start()
    {
        base.Start();
        fillAmountRectTransform = loadingAmountImage.gameObject.GetComponent<RectTransform>();
        allowCrossPromotion = false;


    }
        

    /// <summary>
    /// Turns a progress fraction into a bar width, e.g. 0.25 gives 168.
    /// </summary>
    float CalculateFillWidth(float loadingCounter)
    {
        
       return maxFillAmount * loadingCounter;
    }

    private void Empty()
    {
    }

    private void LoadTips()
    {
        RateUsServiceFix();
    }

    private void ShowAd()
    {
        // The session count is reset only when an interstitial is requested, so the sessions
        // counted by LoadLevel build up until the checker allows the next one.
        if(interstitialChecker.ShouldDisplayInterstitial())
        {
            interstitialChecker.ResetPlaySessionCount();
            requestInterstitialSignal.Dispatch();
        }
    }

    /// <summary>
    /// Loads the map once an interstitial result reports success and stops listening, so later
    /// results do not load it again; a failed result leaves the listener attached.
    /// </summary>
    private void InterstitialFinishLoadMap(TabTale.Publishing.LocationResult location)
    {
        if (location.success)
        {
            interstitialDoneSignal.RemoveListener(InterstitialFinishLoadMap);
            LoadCustomScene("Map");
        }
    }

    public void RunSocialService()
    {
        socialService.Init();
    }

    /// <summary>
    /// Fetches the "Default" map config on first use and derives the current door's level range,
    /// e.g. door index 2 with 20 levels per map gives 20 to 39. Each public query calls this first,
    /// so answers follow the latest doorConfigData.
    /// </summary>
    private void CalculateFirstAndLastIndexOnMap()
    {
        if (mapData == null) { 
            mapData = mapConfigModel.GetMapConfigById();
        }

        _startingLevelIndex = 0;
        _lastLevelIndex = 20;
        if (doorConfigData != null)
        {
            _startingLevelIndex = (doorConfigData.index - 1) * LevelsPerMap;
            _lastLevelIndex = _startingLevelIndex + (LevelsPerMap - 1);
        }
    }

    /// <summary>
    /// True only when the level just won is the last level of the range and the level at the index
    /// before it has at least one star. Any other level returns false straight away.
    /// </summary>
    public bool LoadCorridorAfterWinOnLevel()
    {
        CalculateFirstAndLastIndexOnMap();
        if (levelName != mapData.levelNames[_lastLevelIndex]) { return false; }
        gameData = levelStateModel.GetLevelProgress(mapData.levelNames[_lastLevelIndex - 1], Game.LevelProgress.LEVEL_STARS);
        return gameData.value >= 1 ? true : false;
    }

    private MapConfigData mapData;
    private GameElementData gameData;
    public string firstLevelName;


    /// <summary>
    /// True when the first level of the range has at least one star; also stores that level's name
    /// in firstLevelName.
    /// </summary>
    public bool LoadMapAfterFirstLevel()
    {
        CalculateFirstAndLastIndexOnMap();
        firstLevelName = mapData.levelNames[_startingLevelIndex];
        gameData = levelStateModel.GetLevelProgress(firstLevelName, Game.LevelProgress.LEVEL_STARS);
        return gameData.value >= 1 ? true : false;
    }

    public int GetStartingLevelIndex()
    {
        CalculateFirstAndLastIndexOnMap();
        return _startingLevelIndex;
    }

    public int GetLastLevelIndex()
    {
        CalculateFirstAndLastIndexOnMap();
        return _lastLevelIndex;
    }

    /// <summary>
    /// Reads the persisted rate-us value, creating it as 0 on first run so later reads find the
    /// key.
    /// </summary>
    private void RateUsServiceFix()
    {
        if (PlayerPrefs.HasKey("neverShowRateUs"))
        {
            neverShowRateUs = PlayerPrefs.GetInt("neverShowRateUs");
        }
        else
        {
            PlayerPrefs.SetInt("neverShowRateUs",0);
            neverShowRateUs = 0;
        }
    }

    /// <summary>
    /// Writes the value to PlayerPrefs and to the field, so the two stay equal.
    /// </summary>
    public void SetRateUsInt(int value)
    {
        PlayerPrefs.SetInt("neverShowRateUs",value);
        neverShowRateUs = value;
    }

    private void Update()
    {
       updater();
    }


    private void RemoveLoadingPanel()
    {
        loadingPanel.gameObject.SetActive(false);
        tipPanel.gameObject.SetActive(false);
        loadingBar.SetActive(false);
    }


    /// <summary>
    /// Runs after each non-additive scene load. A plain scene with nothing queued hides the loading
    /// panel. When scenes are queued and the target is not masked, the first queued scene starts,
    /// which is how additive loading follows the main scene.
    /// </summary>
    private void OnLevelWasLoaded(int level) {

        if (!MaskedScenes.Contains(Application.loadedLevelName) && _additiveScenes.Count == 0) {
            RemoveLoadingPanel();
        }
        else if (_additiveScenes.Count > 0 && !MaskedScenes.Contains(toLoad)) {
            LoadAdditiveScene();
        }

    }

    /// <summary>
    /// Instantiates the loader prefab from Resources only when no instance exists; the new object's
    /// Awake then sets Loader.
    /// </summary>
    private static void CreateLoader()
    {
        if (Loader == null) {
            var loaderPrefab = Resources.Load("Prefabs/LevelLoader") as GameObject;
            Instantiate(loaderPrefab);
        } 
    }

    /// <summary>
    /// Gives the interstitial checker a chance to request an ad before the map load starts.
    /// </summary>
    public static void LoadMap()
    {        
        Loader.ShowAd();
        StartLoading(SceneForLoad.MAP);
    
    }

    /// <summary>
    /// Counts one more play session before loading a level; ShowAd resets the count.
    /// </summary>
    public static void LoadLevel()
    {        
        Loader.InterstitialIncreaseSession();
        StartLoading(SceneForLoad.GAME);
    }

    public static void LoadCorridor()
    {
        StartLoading(SceneForLoad.CORRIDOR);
    }

    /// <summary>
    /// Splits the chosen list: index 0 becomes the main scene and the rest are queued in order. An
    /// empty list logs an error and loads nothing.
    /// </summary>
    private static void StartLoading(SceneForLoad forLoad)
    {
        // Drops any queue left by an earlier change, so scenes from two lists never mix.
        Loader._additiveScenes.Clear();

        switch (forLoad)
        {

            case SceneForLoad.CORRIDOR:
                // Refers to the inspector list itself, not a copy.
                Loader._workingSceneList = Loader.CorridorScenes;
                break;
            case SceneForLoad.MAP:
                Loader._workingSceneList = Loader.MapScenes;
                break;
            case SceneForLoad.GAME:
                Loader._workingSceneList = Loader.LevelScenes;
                break;
           default:
                Debug.LogError("Error in loading process! LevelLoader!");
                break;

        }
        

        if (Loader._workingSceneList.Count > 0) {

            for (int i = 0; i < Loader._workingSceneList.Count; i++)
            {
                if (i != 0)
                {
                    Loader._additiveScenes.Add(Loader._workingSceneList[i]);
                }
                else
                {
                    Loader._currentMainScene = Loader._workingSceneList[i];
                }

            }

         // With two additive scenes this is 1/(2+2) = 0.25. The loading scene fills 0 to 0.25, the
         // main scene 0.25 to 0.5, and the additive scenes 0.5 to 0.75 and 0.75 to 1.
         Loader._divider = 1f / (2f +Loader._additiveScenes.Count);
         Loader.startScenesSequenceLoading.Dispatch();
         LoadCustomScene(Loader._currentMainScene);

        } else {
           Debug.LogError("Please fill list of " + forLoad + " scenes in LevelLoader. First it's always main, rest of them it's Additive, usually for UI !");
        }

       

    }

    public void InterstitialIncreaseSession()
    {        
        interstitialChecker.IncreasePlaySessionCount();
    }

    /// <summary>
    /// Starts a change to any named scene. Called directly, it keeps whatever queue and _divider
    /// the last StartLoading left.
    /// </summary>
    public static void LoadCustomScene(string sceneName)
    {
        Loader.RefreshTip();
        // This value is overwritten by LoadLoaderScene right away; the real target is kept in
        // _currentMainScene, which LoadMainScene loads once the loading scene is done.
        Loader.toLoad = sceneName;
        Loader._currentMainScene = sceneName;
        Resources.UnloadUnusedAssets();
        Loader.LoadLoaderScene();
    }

    /// <summary>
    /// Shows the loading panel with an empty bar and loads the loading scene at offset 0;
    /// CheckAsyncOperationProgress handles its completion.
    /// </summary>
    private void LoadLoaderScene()
    {
        loadingPanel.gameObject.SetActive(true);
        loadingBar.SetActive(true);
        loadingAmountImage.GetComponent<RectTransform>().SetWidth(0);
        offset = 0;
        _isMainScene = false;
        toLoad = "Load";
        asyncOperation = Application.LoadLevelAsync(toLoad);
        // Removing before adding keeps the handler subscribed once, so progress is not polled
        // twice per frame; the other load methods do the same.
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    /// <summary>
    /// Loads the real target right after the loading scene, in the second share of the bar.
    /// </summary>
    void LoadMainScene()
    {
        offset = _divider;
        toLoad = _currentMainScene;
        asyncOperation = Application.LoadLevelAsync(toLoad);
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;

    }


    /// <summary>
    /// Loads the head of the queue on top of the current scene; the entry stays queued until its
    /// load finishes.
    /// </summary>
    void LoadAdditiveScene()
    {
  
        // Moves the offset forward by one share, past the scene loaded before this one.
        offset += _divider;
        toLoad = _additiveScenes[0];
        asyncOperation = Application.LoadLevelAdditiveAsync(toLoad);
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    private void RefreshTip()
    {
        // Random.Range with int bounds excludes the upper bound, so any index from 0 to Length - 1
        // can come up.
        tip.text = Tips[UnityEngine.Random.Range(0, Tips.Length)];
        tipPanel.gameObject.SetActive(true);    
    }


    /// <summary>
    /// Polled every frame while a load runs, it maps progress into the current share. For example,
    /// with _divider 0.25 and offset 0.5, an operation at 0.6 gives 0.65 and a width of 436.8.
    /// </summary>
    void CheckAsyncOperationProgress()
    {
            _progressBarAmount = asyncOperation.progress*_divider + offset;
            loadingAmountImage.gameObject.GetComponent<RectTransform>().SetWidth(CalculateFillWidth(_progressBarAmount));

            if (asyncOperation.isDone)
            {
                
                asyncOperation = null;
                GC.Collect();

                Resources.UnloadUnusedAssets();
                // The updater goes idle before the next step is chosen; each next load reattaches
                // it.
                updater = Empty;

                // A finished additive scene leaves the queue. When the queue empties, listeners
                // hear that the last one is in and the panel hides; otherwise the next one starts.
                if (_additiveScenes.Contains(toLoad)) {
                    _additiveScenes.Remove(toLoad);
                    if (_additiveScenes.Count == 0) {
                        lastAdditiveSceneLoaded.Dispatch();
                        RemoveLoadingPanel();
					}
					
                    else {
                        LoadAdditiveScene();
                    }
                }

                // Only a finished scene listed in MaskedScenes leads on to the main scene; this is
                // the step after the loading scene.
                if (MaskedScenes.Contains(toLoad)) {
                    LoadMainScene();
                }
            }
    }

    private AsyncOperation asyncOperation;

    #region Video 

    /// <summary>
    /// Returns true while the intro video has not yet been shown.
    /// </summary>
    public bool ShouldPlayIntroVideo()
    {

        return !mapStateModel.IntroVideoIsDisplayed();
    }


    /// <summary>
    /// Marks the video as shown before it plays, so it is not offered again even if playback is
    /// cancelled by input.
    /// </summary>
    public void PlayIntroVideo()
    {
        mapStateModel.SetIntroVideoIsShowed(true);
        StartCoroutine(PlayVideoAfterDelay());
    }

    private IEnumerator PlayVideoAfterDelay()
    {
        yield return new WaitForSeconds(0.5f);
        analytics.IntroVideoStartEvent();
        Handheld.PlayFullScreenMovie("IntroVideo/tomcomp.mp4",Color.black,FullScreenMovieControlMode.CancelOnInput,FullScreenMovieScalingMode.AspectFit);
        yield return new WaitForSeconds(1);
        analytics.IntroVideoCompleteEvent(false);
    }
    #endregion
}
