/*
 * Shows the rate-us popup when a level reported by ShowRateUsPanel matches one of five level
 * numbers read from configuration. OnEnable loads those numbers before subscribing, and OnDisable
 * unsubscribes, so the listener exists only while the object is enabled. A stored never-show flag
 * suppresses the popup. Otherwise the reported level is recorded in a static field that
 * GetRateUsLevelIndex exposes.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using TabTale;

public class RateUsManager : GameView
{

    [Inject]
    public IRateUsService rateUsService { get; set;}
    
    [Inject]
    public ShowRateUsPanel showRateUsPanel { get; set;}

    [Inject]
    public RateUsStateModel rateUsState { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }
    
    [Inject]
    public RateUsModalStarted rateUsModalStarted { get; set; }
    
   
    [Inject]
    public FirstWinInLevelSignal winLevelSignal{ get; set;}

    [Inject]
    public GeneralParameterConfigModel generalParametersConfigModel { get; set; }
    
    [Inject]
    public DeltaDNAEventsService analytic { get; set; }

    /// <summary>
    /// Static, so the value outlives this instance and is shared by all instances. It is set
    /// whenever the never-show flag allows, even when no popup follows.
    /// </summary>
    private static int indexOfLevelRateUsShowed;
    
    private int spawnPoint_1;
    private int spawnPoint_2;
    private int spawnPoint_3;
    private int spawnPoint_4;
    private int spawnPoint_5;

    protected override void Awake ()
    {
        base.Awake();
    }

    protected override void Start ()
    {
        base.Start();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        showRateUsPanel.RemoveListener(OpenRateUsPanel);
    }

    protected override void OnEnable ()
    {
        base.OnEnable();
        GetSpawnPointsOfRateUs();
        showRateUsPanel.AddListener(OpenRateUsPanel);
    }


    public static int GetRateUsLevelIndex
    {
        get{return indexOfLevelRateUsShowed;}
    }
    
    private void GetSpawnPointsOfRateUs()
    {
        // Missing keys default to 0, so any spawn point left unconfigured matches a reported value
        // of 0.
        spawnPoint_1 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_1", 0);
        spawnPoint_2 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_2", 0);
        spawnPoint_3 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_3", 0);
        spawnPoint_4 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_4", 0);
        spawnPoint_5 = generalParametersConfigModel.GetInt("RateUsSpawnPoint_5", 0);
        
    }
    
    private void OpenRateUsPanel(int value)
    {
        int never = PlayerPrefs.GetInt("NeverShow", 0);
        if (never == 0)
        {
            indexOfLevelRateUsShowed = value;

            // For example, with points 3, 8, 0, 0, 0, a value of 8 shows the popup, while a value
            // of 5 only records 5.
            if (value == spawnPoint_1)
            {
                ShowRateUs();
            }
            else if (value == spawnPoint_2)
            {
                ShowRateUs();
            }
            else if (value == spawnPoint_3)
            {
                ShowRateUs();
            }
            else if (value == spawnPoint_4)
            {
                ShowRateUs();
            }
            else if (value == spawnPoint_5)
            {
                ShowRateUs();
            }
        }
    }
    
    private void ShowRateUs()
    {
        // Logs the impression, queues the popup prefab as a masked modal, and then announces that
        // the rate-us modal has started.
        analytic.RateGameImpressionEvent();
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RateUsPopUp", IModalMaskType.Masked), true, false);
        rateUsModalStarted.Dispatch();
    }
}
