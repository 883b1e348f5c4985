/*
 * Builds analytics event payloads as string-keyed dictionaries and hands each one to the injected
 * IAnalyticsService under a fixed event name. Each event method first clears the single shared
 * eventParams dictionary and fills it with its own keys. Most methods also add the common keys:
 * gldVersion, appVersion, the soft-currency balance, the SummonTom quantity, userLevel, userScore
 * and userXP. These values are read at call time from the injected state models, from the static
 * Game.game and from the arguments. Transaction and reward events nest further dictionaries and
 * one-element arrays inside the payload, several built in fields that are cleared and refilled on
 * each call, so each call overwrites what the previous one left in them. Init dereferences
 * analyticsService, so the injected properties must be set before it runs.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Analytics;
using UnityEngine;

/// <summary>
/// Keeps no per-event data of its own beyond the reusable dictionaries below. Every value sent
/// comes from the injected models, the static Game.game or the method arguments at the moment an
/// event method is called.
/// </summary>
public class DeltaDNAEventsService
{
    #region Shared event payload
    /// <summary>
    /// The one payload dictionary shared by every event method. Each method clears it first, so
    /// keys set only by some events never carry over into the next event sent. Examples are
    /// objectiveScoreSecondary, transactionReceipt and productsSpent. The same instance is passed
    /// to LogEvent each time.
    /// </summary>
    IDictionary<string, object> eventParams = new Dictionary<string, object>();
    #endregion
    #region Reward and products received
    /// <summary>
    /// Top-level reward object for RewardCollectedEvent. It holds rewardName and the rewardProducts
    /// dictionary, and is stored under the reward key of eventParams.
    /// </summary>
    Dictionary<string, object> rewardParams = new Dictionary<string, object>();
    /// <summary>
    /// Cleared for each reward. It gets an items array and a virtualCurrencies list only when the
    /// matching argument is non-null, so a reward with both arguments null sends an empty
    /// rewardProducts object.
    /// </summary>
    Dictionary<string, object> rewardProductsParams = new Dictionary<string, object>();
    /// <summary>
    /// One-element array holding a wrapper dictionary of the form item -&gt; itemParams, used as
    /// the items value of productsReceived by the item-based transaction methods. Slot 0 receives a
    /// new wrapper on every call rather than reusing the old one.
    /// </summary>
    Dictionary<string, object>[] itemsParams = new Dictionary<string, object>[1];
    /// <summary>
    /// Inner item record (itemAmount, itemName, itemType) for the transaction methods. It is
    /// cleared and refilled on each call rather than reallocated, so every wrapper built in slot 0
    /// points at this same instance.
    /// </summary>
    Dictionary<string, object> itemParams = new Dictionary<string, object>();
    Dictionary<string, object> realCurrencyParams = new Dictionary<string, object>();
    /// <summary>
    /// One-element array for the received virtualCurrencies of RealMoneyTransactionEvent and
    /// RealMoneyCurrencyPackTransactionEvent. RewardCollectedEvent declares a local variable with
    /// this name and does not touch the field.
    /// </summary>
    Dictionary<string, object>[] virtualCurrenciesParams = new Dictionary<string, object>[1];
    /// <summary>
    /// Received virtual-currency record (amount, mapped name, type), cleared and refilled by the
    /// two real-money methods that give currency.
    /// </summary>
    Dictionary<string, object> virtualCurrencyParams = new Dictionary<string, object>();
    #endregion
    #region TransactionEvent
    /// <summary>
    /// Describes what the player got in a transaction. Each transaction method clears it, so an
    /// items key from an item purchase does not survive into a currency purchase, nor a
    /// virtualCurrencies key into an item purchase.
    /// </summary>
    Dictionary<string, object> productsReceivedParams = new Dictionary<string, object>();
    /// <summary>
    /// Describes what the player paid. TransactionEvent fills it with a virtualCurrencies array,
    /// and the real-money methods fill it with a realCurrency object. Clearing it first means only
    /// one of the two shapes is present in any sent transaction.
    /// </summary>
    Dictionary<string, object> productsSpentParams = new Dictionary<string, object>();

    Dictionary<string, object>[] itemsParams2 = new Dictionary<string, object>[1];
    Dictionary<string, object> itemParams2 = new Dictionary<string, object>();
    /// <summary>
    /// realCurrencyAmount and realCurrencyType for the three real-money transaction methods, stored
    /// as one object under the realCurrency key of productsSpent.
    /// </summary>
    Dictionary<string, object> spentRealCurrencyParams = new Dictionary<string, object>();
    /// <summary>
    /// One-element array wrapping virtualCurrency -&gt; spentVirtualCurrencyParams for
    /// TransactionEvent. Slot 0 is replaced on each call, for the same reason as in itemsParams.
    /// </summary>
    Dictionary<string, object>[] spentVirtualCurrenciesParams = new Dictionary<string, object>[1];
    Dictionary<string, object> spentVirtualCurrencyParams = new Dictionary<string, object>();
    #endregion

    /// <summary>
    /// Receiver of every finished payload through LogEvent. Init also sets its Targets property,
    /// which is why this injected value must be present before Init runs.
    /// </summary>
    [Inject]
    public IAnalyticsService analyticsService
    {
        get;
        set;
    }
    /// <summary>
    /// Source of coinBalance. The value of the Currency.SOFT entry is read every time an event is
    /// built, and the result of GetCurrency is used without a null check.
    /// </summary>
    [Inject]
    public CurrencyStateModel currencystate {get;set;}
    /// <summary>
    /// Read for userScore through the LEVEL_SCORE progress entry. Every event that reports
    /// userScore sends 0 when that entry is null.
    /// </summary>
    [Inject]
    public ProgressStateModel progressState {get;set;}
    [Inject]
    public LevelStateModel levelStateModel {get;set;}
    [Inject]
    public MapConfigModel mapConfigModel {get;set;}
    /// <summary>
    /// IndexOfLastLevelFinish on this model supplies userLevel for every event except
    /// GameStartedEvent, NewPlayeEvent and ClientDeviceEvent, which send fixed numbers, and
    /// AppsFlyerAttributionEvent, which sends no userLevel.
    /// </summary>
    [Inject]
    public MapStateModel mapStateModel {get;set;}
    [Inject]
    public EnergySystemService energySystemService{ get; set; }
    /// <summary>
    /// Source of boosterBalance. HasItem is checked for SummonTom before GetItem is called, so a
    /// player without the item reports 0 and GetItem is never asked for a missing item.
    /// </summary>
    [Inject]
    public InventoryStateModel inventoryStateModel {get;set;}
    /// <summary>
    /// Supplies gldVersion through GetString with the key GLD_Version and 0.0.1 as the default
    /// argument. Every event that sends gldVersion uses exactly this pair.
    /// </summary>
    [Inject]
    public GeneralParameterConfigModel generalParametersConfigModel {get;set;}


    /// <summary>
    /// Post-construction hook. It dereferences analyticsService, so injection must be complete
    /// first. It sets Targets on the service to 4L, passed as is, and empties the shared payload so
    /// the first event starts with no keys.
    /// </summary>
    [PostConstruct]
    public void Init()
    {
        UnityEngine.Debug.LogWarning("INIT DDNA");
        analyticsService.Targets = 4L;
        eventParams.Clear();
    }

    /// <summary>
    /// Sends gameStarted. Unlike most events, userLevel here is the constant 2, platform the
    /// constant 1985 and userXP 0, and several keys carry the fixed string testValue. Only
    /// coinBalance, boosterBalance and appVersion are read from state. It is the only call in this
    /// class that passes a third argument, true, to LogEvent.
    /// </summary>
    public void GameStartedEvent()
    {
        eventParams.Clear();
        eventParams["androidRegistrationID"] = "testValue";
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        // Example: with 3 SummonTom in the inventory this sends 3. With none, HasItem is false,
        // GetItem is skipped and 0 is sent. The same expression is repeated in almost every event
        // below.
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["dataVersion"] = "testValue";
        eventParams["pushNotificationToken"] = "testValue";
        eventParams["serverVersion"] = "testValue";        
        eventParams["userLevel"] = 2; // send number
        eventParams["userLocale"] = "testValue";
        eventParams["userScore"] = "testValue";
        eventParams["platform"] = 1985; //send number
        eventParams["userXP"] = 0; //send number
        analyticsService.LogEvent("gameStarted", eventParams, true);
    }
    /// <summary>
    /// Sends missionStarted. It carries the objective thresholds for one, two and three stars as
    /// passed in, the outfit from Game.game.chosenOutfit, and levelStars, the star count the level
    /// had before this attempt. userLevel comes from mapStateModel rather than a constant. The
    /// finished payload is dumped key by key through DevDebug.Log before it is sent.
    /// </summary>
    public void MissionStartedEvent(bool isTutorial,string levelObjectivePrimary,int levelObjectiveStarOne,int levelObjectiveStarTwo,int levelObjectiveStarThree,
    string missionID,string missionName,int initialLevelNumberOfStars)
    {
        eventParams.Clear();   
        eventParams["appVersion"] = Application.version;
        // Game.game must already be set when this runs, since chosenOutfit is read from it
        // directly and sent unchanged.
        eventParams["characterChosen"] = Game.game.chosenOutfit;//send string
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["isTutorial"] = isTutorial;//send bool
        eventParams["missionID"] = missionID;//send string
        eventParams["missionName"] = missionName;//send string
        eventParams["levelObjective"] = levelObjectivePrimary;//send string
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;//send number
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;//send number
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;//send number
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string                
        // IndexOfLastLevelFinish is called once per event, so userLevel reflects the map state at
        // the moment the event is built, not when the mission began.
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        // GetProgress is called twice, once for the null test and once for the value. Example:
        // with no LEVEL_SCORE entry this sends 0; with an entry whose value is 1200 it sends 1200.
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        eventParams["levelStars"] = initialLevelNumberOfStars; //send number
        DevDebug.Log("<color=white> missionStarted DDNA params =========== </color>");
        // Enumerates the finished payload to log each pair as key :: value. Keys must not be added
        // or removed inside this loop, because a Dictionary enumerator fails if the collection
        // changes while it is in use.
        foreach (KeyValuePair<string, object> data in eventParams)
        {
            DevDebug.Log(data.Key + " :: " + data.Value);
        }
        analyticsService.LogEvent("missionStarted", eventParams);
    }
    /// <summary>
    /// Sends missionFailed. Beyond the missionStarted fields it adds the coins collected in this
    /// run, the terminationReason and per-run counters read from Game.game. Those counters are
    /// boosters bought and used, revives, meals eaten, the revive video flag and the three
    /// intervention flags. Here the payload is sent first and dumped to DevDebug afterwards.
    /// </summary>
    public void MissionFailedEvent(int coinsCollectedInThisRun,bool isTutorial,string levelObjectivePrimary,string missionID,string missionName,int levelObjectiveStarOne,int levelObjectiveStarTwo,
    int levelObjectiveStarThree,string terminationReason,int initialLevelNumberOfStars)
    {   
        eventParams.Clear();   
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        // numberBoughtBoosters is sent as boosterReceived and numberUsedBoosters as boostersUsed.
        // Both are read from Game.game at call time, so they reflect the counters as they stand
        // when this method is called.
        eventParams["boosterReceived"] = Game.game.numberBoughtBoosters;//send number
        eventParams["boostersUsed"] = Game.game.numberUsedBoosters;//send number
        eventParams["characterChosen"] = Game.game.chosenOutfit;//send string
        eventParams["coinsCollected"] = coinsCollectedInThisRun;//send number
        eventParams["isTutorial"] = isTutorial;//send bool
        eventParams["missionID"] = missionID;//send string
        eventParams["missionName"] = missionName;//send string
        eventParams["levelObjective"] = levelObjectivePrimary;//send string
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;//send number
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;//send number
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;//send number        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        eventParams["terminationReason"] = terminationReason;//send string
        eventParams["levelStars"] = initialLevelNumberOfStars; //send number
        // Converted with ToString, so the type of RVWatchedForRevive decides the text sent. For a
        // bool it would be True or False. The revive count next to it stays numeric.
        eventParams["rvRevive"] = Game.game.RVWatchedForRevive.ToString(); //send string
        eventParams["revive"] = Game.game.numberOfRevivesUsed; //send number
        eventParams["objectiveScore"] = Game.game.mealsEaten; //send boolean
        eventParams["interventionOne"] = Game.game.interventionOne;//send bool
        eventParams["interventionTwo"] = Game.game.interventionTwo;//send bool
        eventParams["interventionThree"] = Game.game.interventionThree;//send bool
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        // objectiveScoreSecondary is added only in the ANGER_MANAGEMENT game mode. Because
        // eventParams was cleared at the start, other modes send no such key at all rather than a
        // zero. This reads Game.game.levelData.config, so level data must be loaded when the
        // method is called.
        if(Game.game.levelData.config.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT ){
            eventParams["objectiveScoreSecondary"] = Game.game.numberAngryPatrons;
        }
        analyticsService.LogEvent("missionFailed", eventParams);
        DevDebug.Log("<color=white>missionFailed DDNA params =========== </color>");
        foreach (KeyValuePair<string, object> data in eventParams)
        {
            DevDebug.Log(data.Key + " :: " + data.Value);
        }
    }
    /// <summary>
    /// Sends missionCompleted. It carries the missionFailed fields without terminationReason, plus
    /// levelStarsWon for this attempt and timeLeft from the remainingTimeUntilEndLevel argument. As
    /// in missionFailed, the ANGER_MANAGEMENT branch adds objectiveScoreSecondary, and the DevDebug
    /// dump runs after LogEvent.
    /// </summary>
    public void MissionCompletedEvent(int coinsCollectedInThisRun,bool isTutorial,string levelObjectivePrimary,string missionID,string missionName,int levelObjectiveStarOne,int levelObjectiveStarTwo,int levelObjectiveStarThree,
    int levelStarsWon,int initialLevelNumberOfStars,int remainingTimeUntilEndLevel)
    {
        eventParams.Clear();
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["boosterReceived"] = Game.game.numberBoughtBoosters;//send number
        eventParams["boostersUsed"] = Game.game.numberUsedBoosters;//send number
        eventParams["characterChosen"] = Game.game.chosenOutfit;//send string
        eventParams["isTutorial"] = isTutorial;//send bool
        eventParams["missionID"] = missionID;//send string
        eventParams["missionName"] = missionName;//send string        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        eventParams["levelObjective"] = levelObjectivePrimary;//send string
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;//send number
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;//send number
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;//send number
        eventParams["coinsCollected"] = coinsCollectedInThisRun;//send number
        eventParams["rvRevive"] = Game.game.RVWatchedForRevive.ToString(); //send string
        eventParams["revive"] = Game.game.numberOfRevivesUsed; //send number
        eventParams["levelStarsWon"] = levelStarsWon; //send number
        eventParams["levelStars"] = initialLevelNumberOfStars; //send number
        // Taken from the argument here, whereas MissionAbandonedEvent reads
        // Game.game.remainingTimeUntilEndLevel directly.
        eventParams["timeLeft"] = remainingTimeUntilEndLevel; //send number
        eventParams["objectiveScore"] = Game.game.mealsEaten; //send boolean
        eventParams["interventionOne"] = Game.game.interventionOne;//send bool
        eventParams["interventionTwo"] = Game.game.interventionTwo;//send bool
        eventParams["interventionThree"] = Game.game.interventionThree;//send bool
        if(Game.game.levelData.config.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT ){
            eventParams["objectiveScoreSecondary"] = Game.game.numberAngryPatrons;
        }

        analyticsService.LogEvent("missionCompleted", eventParams);
        DevDebug.Log("<color=white>missionCompleted DDNA params =========== </color>");
        foreach (KeyValuePair<string, object> data in eventParams)
        {
            DevDebug.Log(data.Key + " :: " + data.Value);
        }
    }
    /// <summary>
    /// Sends missionAbandoned. It carries terminationReason, the revive count, timeLeft and the
    /// Game.game counters, but no coinsCollected or rvRevive. The payload is dumped before
    /// LogEvent, as in missionStarted.
    /// </summary>
    public void MissionAbandonedEvent(bool isTutorial,string levelObjectivePrimary,string missionID,string missionName,int levelObjectiveStarOne,int levelObjectiveStarTwo,int levelObjectiveStarThree,
    string terminationReason,int initialLevelNumberOfStars)
    {
        eventParams.Clear();
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["boosterReceived"] = Game.game.numberBoughtBoosters;//send number
        eventParams["boostersUsed"] = Game.game.numberUsedBoosters;//send number
        eventParams["characterChosen"] = Game.game.chosenOutfit;//send string
        eventParams["isTutorial"] = isTutorial;//send bool
        eventParams["levelObjective"] = levelObjectivePrimary;//send string
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;//send number
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;//send number
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;//send number
        eventParams["missionID"] = missionID;//send string
        eventParams["missionName"] = missionName;//send string
        eventParams["revive"] = Game.game.numberOfRevivesUsed; //send number
        eventParams["levelStars"] = initialLevelNumberOfStars; //send number
        eventParams["terminationReason"]  = terminationReason;//send string
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        // Read from Game.game at call time rather than passed in, so it is the value the game
        // holds at the moment the mission is abandoned.
        eventParams["timeLeft"] = Game.game.remainingTimeUntilEndLevel; //send number
        eventParams["objectiveScore"] = Game.game.mealsEaten; //send boolean
        eventParams["interventionOne"] = Game.game.interventionOne;//send bool
        eventParams["interventionTwo"] = Game.game.interventionTwo;//send bool
        eventParams["interventionThree"] = Game.game.interventionThree;//send bool
        // Same mode rule as missionFailed: the key exists only in ANGER_MANAGEMENT and is
        // otherwise absent from the payload.
        if(Game.game.levelData.config.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT ){
            eventParams["objectiveScoreSecondary"] = Game.game.numberAngryPatrons;
        }
        DevDebug.Log("<color=white>missionAbandoned DDNA params =========== </color>");
        foreach (KeyValuePair<string, object> data in eventParams)
        {
            DevDebug.Log(data.Key + " :: " + data.Value);
        }
        analyticsService.LogEvent("missionAbandoned", eventParams);
    }
    /// <summary>
    /// Sends newPlayer. Only appVersion, coinBalance, boosterBalance and gldVersion are read from
    /// state. birthYear, userLevel and userScore are the constants 2000, 1 and 1, userXP is 0, and
    /// the campaign and profile keys carry the fixed string testValue.
    /// </summary>
    public void NewPlayeEvent()
    {
        eventParams.Clear();   
        eventParams["acquisitionChannel"] = "testValue";
        eventParams["birthYear"] = 2000; //send number
        eventParams["campaign"] = "testValue";
        eventParams["campaignInstance"] = "testValue";
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["email"] = "testValue";
        eventParams["gender"] = "testValue";
        eventParams["ipAddress"] = "testValue";
        eventParams["referrer"] = "testValue";
        eventParams["uniqueTracking"] = "testValue";        
        eventParams["userCountry"] = "testValue";
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["userLevel"] = 1; // send number
        eventParams["userScore"] = 1;
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("newPlayer", eventParams);
    }
    /// <summary>
    /// Sends clientDevice. Only the balances, appVersion and gldVersion are read from state. The
    /// device and locale keys are fixed strings, browserVersion is the constant 2000, and userLevel
    /// and userScore are both 1.
    /// </summary>
    public void ClientDeviceEvent()
    {
        eventParams.Clear();   
        eventParams["browserName"] = "testValue";
        eventParams["browserVersion"] = 2000; //send number
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["deviceName"] = "testValue";
        eventParams["deviceType"] = "testValue";
        eventParams["hardwareVersion"] = "testValue";
        eventParams["manufacturer"] = "testValue";
        eventParams["operatingSystem"] = "testValue";
        eventParams["operatingSystemVersion"] = "testValue";
        eventParams["timezoneOffset"] = "testValue";
        eventParams["userLanguage"] = "testValue";
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["userLevel"] = 1;
        eventParams["userScore"] = 1;
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("clientDevice", eventParams);
    }
    /// <summary>
    /// Sends gameEnded with only the common fields: balances, userLevel, userScore, userXP,
    /// appVersion and gldVersion. A warning is written to the Unity log before the payload is
    /// built.
    /// </summary>
    public void GameEndedEvent()
    {
        UnityEngine.Debug.LogWarning("END DDNA");
        eventParams.Clear();
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send string
        eventParams["userScore"] =(null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number   
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string     
        analyticsService.LogEvent("gameEnded", eventParams);
    }
    /// <summary>
    /// Sends a transaction in which a virtual currency buys an item. productsReceived becomes items
    /// -&gt; [item -&gt; {itemAmount, itemName, itemType}], and productsSpent becomes
    /// virtualCurrencies -&gt; [virtualCurrency -&gt; {amount, name, type}], both built in the
    /// reused fields. Example: spending 50 with spentCurrencyName SOFT for 1 item sends
    /// virtualCurrencyAmount 50 and virtualCurrencyName COIN.
    /// </summary>
    public void TransactionEvent(string idItem,int reciveItemAmount,string reciveItemName,string reciveItemType,int spentCurrencyAmount,string spentCurrencyName,string spentCurrencyType,
    string whatAreWeBuying,string transactionType)
    {
        eventParams.Clear();
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["productID"] = idItem; //send string
        
        #region productsReceived
        productsReceivedParams.Clear();

        // A fresh wrapper goes into slot 0 on every call. The wrapper gets its item key through
        // Add, which throws ArgumentException on an existing key, so reusing the previous call's
        // wrapper would fail on a second transaction.
        itemsParams[0] = new Dictionary<string, object>();
        itemParams.Clear();
        itemParams["itemAmount"] = reciveItemAmount;//send number
        itemParams["itemName"] = reciveItemName;//send string
        itemParams["itemType"] = reciveItemType;//send string
        // The wrapper refers to the shared itemParams instance, not a copy. The next transaction
        // call therefore clears and overwrites this same inner record.
        itemsParams[0].Add("item", itemParams);

        // The value is the one-element array itself, so the payload always lists exactly one
        // received item for this method.
        productsReceivedParams["items"] = itemsParams;//send object
        eventParams["productsReceived"] = productsReceivedParams;//send Object
        #endregion

        #region ProductsSpent
        productsSpentParams.Clear();
        spentVirtualCurrenciesParams[0] = new Dictionary<string, object>();
        spentVirtualCurrencyParams.Clear();
        spentVirtualCurrencyParams["virtualCurrencyAmount"] = spentCurrencyAmount; //send number
        // Name mapping: only the exact string SOFT becomes COIN. Any other value becomes CASH,
        // including null and a differently cased soft. The warning below applies the same mapping,
        // so the log shows what is sent.
        spentVirtualCurrencyParams["virtualCurrencyName"] = spentCurrencyName == "SOFT" ? "COIN" : "CASH"; //send string
        spentVirtualCurrencyParams["virtualCurrencyType"] = spentCurrencyType; //send string
        spentVirtualCurrenciesParams[0].Add("virtualCurrency", spentVirtualCurrencyParams);

        productsSpentParams["virtualCurrencies"] = spentVirtualCurrenciesParams;// send Object
        eventParams["productsSpent"] = productsSpentParams; // send object
        #endregion

        eventParams["transactionName"] = whatAreWeBuying; //send string
        eventParams["transactionType"] = transactionType; //send string
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //send string
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        
        // Logs the arguments rather than the payload. The currency name is shown after the same
        // SOFT mapping; all other values are shown as passed.
        Debug.LogWarning("transaction DDNA params : idItem = "+idItem+" reciveItemAmount = "+reciveItemAmount+" reciveItemName = "+reciveItemName+" reciveItemType = "
        +reciveItemType+" spentCurrencyAmount = "+spentCurrencyAmount+" spentCurrencyName = "+(spentCurrencyName == "SOFT" ? "COIN" : "CASH")+" spentCurrencyType = "+spentCurrencyType
        +" whatAreWeBuying = "+whatAreWeBuying+" transactionType = "+transactionType);
        analyticsService.LogEvent("transaction", eventParams);
    }
    /// <summary>
    /// Sends a transaction in which real money buys an item. productsReceived has the same items
    /// shape as TransactionEvent, while productsSpent holds a single realCurrency object with
    /// amount and type instead of an array. The receipt and a platform-dependent server key and id
    /// key are attached as well.
    /// </summary>
    public void RealMoneyItemTransactionEvenet(string idItem,int reciveItemAmount,string reciveItemName,string reciveItemType,int realMoneyAmount,string realMoneyIsoSymbol,
    string whatAreWeBuying,string transactionType,string transactionReceipt,string transacionId)
    {

        eventParams.Clear();
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["productID"] = idItem; //send string
        
        #region productsReceived
        // Clearing here drops any virtualCurrencies key left by RealMoneyTransactionEvent or the
        // currency-pack method, so the received object holds only items.
        productsReceivedParams.Clear();

        itemsParams[0] = new Dictionary<string, object>();
        itemParams.Clear();
        itemParams["itemAmount"] = reciveItemAmount;//send number
        itemParams["itemName"] = reciveItemName;//send string
        itemParams["itemType"] = reciveItemType;//send string
        itemsParams[0].Add("item", itemParams);

        productsReceivedParams["items"] = itemsParams;//send object
        eventParams["productsReceived"] = productsReceivedParams;//send Object
        #endregion

        #region ProductsSpent
        // Drops the virtualCurrencies key TransactionEvent may have left, so productsSpent holds
        // only realCurrency.
        productsSpentParams.Clear();
        spentRealCurrencyParams.Clear();
        spentRealCurrencyParams["realCurrencyAmount"] = realMoneyAmount; //send number
        spentRealCurrencyParams["realCurrencyType"] = realMoneyIsoSymbol; //send string

        productsSpentParams["realCurrency"] = spentRealCurrencyParams;// send Object
        eventParams["productsSpent"] = productsSpentParams; // send object
        #endregion

        eventParams["transactionName"] = whatAreWeBuying; //send string
        eventParams["transactionType"] = transactionType; //send string
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //send string 
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        eventParams["transactionReceipt"] = transactionReceipt;
        // Application.platform selects the receipt fields. On Android, transactionServer gets one
        // fixed string and transacionId is sent as transactionReceiptSignature. On every other
        // platform, the Editor included, transactionServer gets the other string and the same
        // argument is sent as transactionID. Only one of the two id keys is ever present.
        if(Application.platform == RuntimePlatform.Android)
        {
            eventParams["transactionServer"] = "GOOGLE";
            eventParams["transactionReceiptSignature"] = transacionId;
        }
        else
        {
            eventParams["transactionServer"] = "APPLE";
            eventParams["transactionID"] = transacionId;
        }

        
        // The receipt and transaction id are not part of this log line; only the item, amount,
        // currency symbol and names are printed.
        Debug.LogWarning("transaction DDNA params : idItem = "+idItem+" reciveItemAmount = "+reciveItemAmount+" reciveItemName = "+reciveItemName+" reciveItemType = "
        +reciveItemType+" realMoneyAmount = "+realMoneyAmount+" realMoneyIsoSymbol = "+realMoneyIsoSymbol+" whatAreWeBuying = "+whatAreWeBuying+" transactionType = "+transactionType);
        analyticsService.LogEvent("transaction", eventParams);
    }
    /// <summary>
    /// Sends a transaction in which real money buys virtual currency. productsReceived holds
    /// virtualCurrencies -&gt; [virtualCurrency -&gt; {amount, mapped name, type}] built from the
    /// reused fields, and productsSpent holds realCurrency. The receipt keys follow the same
    /// Android-or-other rule as RealMoneyItemTransactionEvenet.
    /// </summary>
    public void RealMoneyTransactionEvent(string idItem,int reciveCurrencyAmount,string reciveCurrencyName,string reciveCurrencyType,int realMoneyAmount,string realMoneyIsoSymbol,
    string whatAreWeBuying,string transactionType,string transactionReceipt,string transacionId)
    {
        eventParams.Clear();
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["productID"] = idItem; //send string
        
        #region productsReceived
        productsReceivedParams.Clear();
        // A new wrapper goes into slot 0 on each call, for the same Add reason as the item wrapper
        // in TransactionEvent.
        virtualCurrenciesParams[0] = new Dictionary<string, object>();
        virtualCurrencyParams.Clear();
        virtualCurrencyParams["virtualCurrencyAmount"] = reciveCurrencyAmount; //send number
        // Example: reciveCurrencyName SOFT is sent as COIN, and any other name, such as HARD, is
        // sent as CASH.
        virtualCurrencyParams["virtualCurrencyName"] = reciveCurrencyName == "SOFT" ? "COIN" : "CASH"; //send string
        virtualCurrencyParams["virtualCurrencyType"] = reciveCurrencyType; //send string
        virtualCurrenciesParams[0].Add("virtualCurrency", virtualCurrencyParams);

        productsReceivedParams["virtualCurrencies"] = virtualCurrenciesParams;//send object
        eventParams["productsReceived"] = productsReceivedParams;//send Object
        #endregion

        #region ProductsSpent
        productsSpentParams.Clear();
        spentRealCurrencyParams.Clear();
        spentRealCurrencyParams["realCurrencyAmount"] = realMoneyAmount; //send number
        spentRealCurrencyParams["realCurrencyType"] = realMoneyIsoSymbol; //send string

        productsSpentParams["realCurrency"] = spentRealCurrencyParams;// send Object
        eventParams["productsSpent"] = productsSpentParams; // send object
        #endregion

        eventParams["transactionName"] = whatAreWeBuying; //send string
        eventParams["transactionType"] = transactionType; //send string
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //send string 
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        eventParams["transactionReceipt"] = transactionReceipt;
                // Same platform split as the item purchase: the Android branch sends the id under
                // transactionReceiptSignature, and all others send it under transactionID.
                if(Application.platform == RuntimePlatform.Android)
        {
            eventParams["transactionServer"] = "GOOGLE";
            eventParams["transactionReceiptSignature"] = transacionId;
        }
        else
        {
            eventParams["transactionServer"] = "APPLE";
            eventParams["transactionID"] = transacionId;
        }
        
        Debug.LogWarning("transaction DDNA params : idItem = "+idItem+" reciveCurrencyAmount = "+reciveCurrencyAmount+" reciveCurrencyName = "+(reciveCurrencyName == "SOFT" ? "COIN" : "CASH")+" reciveCurrencyType = "
        +reciveCurrencyType+" realMoneyAmount = "+realMoneyAmount+" realMoneyIsoSymbol = "+realMoneyIsoSymbol+" whatAreWeBuying = "+whatAreWeBuying+" transactionType = "+transactionType);
        analyticsService.LogEvent("transaction", eventParams);
    }
    /// <summary>
    /// Sends a transaction for a pack that gives two currencies for real money. The first currency
    /// is recorded as an item under items and the second under virtualCurrencies, both in one
    /// productsReceived object. Each name goes through the SOFT-to-COIN, else CASH, mapping. Unlike
    /// the other two real-money methods, it attaches no receipt, server or transaction id.
    /// </summary>
    public void RealMoneyCurrencyPackTransactionEvent(string idItem,int reciveCurrency0Amount,string reciveCurrency0Name,string reciveCurrency0Type,int reciveCurrency1Amount,string reciveCurrency1Name,string reciveCurrency1Type,int realMoneyAmount,string realMoneyIsoSymbol,
    string whatAreWeBuying,string transactionType)
    {
        eventParams.Clear();
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["productID"] = idItem; //send string
        
        #region productsReceived
        productsReceivedParams.Clear();
        itemsParams[0] = new Dictionary<string, object>();
        itemParams.Clear();
        // The first currency fills the item record. Example: reciveCurrency0Name SOFT with amount
        // 500 sends itemAmount 500 and itemName COIN.
        itemParams["itemAmount"] = reciveCurrency0Amount;//send number
        itemParams["itemName"] = reciveCurrency0Name == "SOFT" ? "COIN" : "CASH";//send string
        itemParams["itemType"] = reciveCurrency0Type;//send string
        itemsParams[0].Add("item", itemParams);

        virtualCurrenciesParams[0] = new Dictionary<string, object>();
        virtualCurrencyParams.Clear();
        virtualCurrencyParams["virtualCurrencyAmount"] = reciveCurrency1Amount; //send number
        virtualCurrencyParams["virtualCurrencyName"] = reciveCurrency1Name == "SOFT" ? "COIN" : "CASH"; //send string
        virtualCurrencyParams["virtualCurrencyType"] = reciveCurrency1Type; //send string
        virtualCurrenciesParams[0].Add("virtualCurrency", virtualCurrencyParams);

        
        
        // Both keys are set after both wrappers are built. productsReceivedParams was cleared
        // above, so these two are its only keys.
        productsReceivedParams["items"] = itemsParams;//send object
        productsReceivedParams["virtualCurrencies"] = virtualCurrenciesParams;//send object
        eventParams["productsReceived"] = productsReceivedParams;//send Object
        #endregion

        #region ProductsSpent
        productsSpentParams.Clear();
        spentRealCurrencyParams.Clear();
        spentRealCurrencyParams["realCurrencyAmount"] = realMoneyAmount; //send number
        spentRealCurrencyParams["realCurrencyType"] = realMoneyIsoSymbol; //send string

        productsSpentParams["realCurrency"] = spentRealCurrencyParams;// send Object
        eventParams["productsSpent"] = productsSpentParams; // send object
        #endregion

        eventParams["transactionName"] = whatAreWeBuying; //send string
        eventParams["transactionType"] = transactionType; //send string
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish(); //send string 
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        
        Debug.LogWarning("transaction DDNA params : idItem = "+idItem+" reciveItemAmount = "+reciveCurrency0Amount+" reciveItemName = "+(reciveCurrency0Name == "SOFT" ? "COIN" : "CASH")+" reciveItemType = "
        +reciveCurrency0Type+" reciveCurrencyAmount = "+reciveCurrency1Amount+" reciveCurrencyName = "+(reciveCurrency1Name == "SOFT" ? "COIN" : "CASH")+" reciveCurrencyType = "
        +reciveCurrency1Type+" realMoneyAmount = "+realMoneyAmount+" realMoneyIsoSymbol = "+realMoneyIsoSymbol+" whatAreWeBuying = "+whatAreWeBuying+" transactionType = "+transactionType);
        analyticsService.LogEvent("transaction", eventParams);
    }
    /// <summary>
    /// Sends shopEntered with the shop's id, name and type and the storeEnteredSource that led
    /// there, plus the common fields. The payload is dumped through DevDebug before LogEvent.
    /// </summary>
    public void ShopEnteredEvent(string shopID,string shopName,string shopType,string storeEnteredSource)
    {
        eventParams.Clear();
        eventParams["gldVersion"] =  generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["shopID"] = shopID;//send string
        eventParams["shopName"] = shopName;//send string
        eventParams["shopType"] = shopType;//send string
        eventParams["storeEnteredSource"] = storeEnteredSource;//send string
        
        eventParams["userLevel"] =  mapStateModel.IndexOfLastLevelFinish(); //send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        DevDebug.Log("<color=white>shopEntered DDNA params =========== </color>");
        foreach (KeyValuePair<string, object> data in eventParams)
        {
            DevDebug.Log(data.Key + " :: " + data.Value);
        }
        analyticsService.LogEvent("shopEntered", eventParams);
    }
    /// <summary>
    /// Sends rewardCollected with a nested reward object, rewardName plus rewardProducts, and
    /// rvDoubleReward. Unlike the transaction methods, it builds new dictionaries for each item and
    /// currency, so any number of entries can be sent and none share an inner record. Example: two
    /// items and a null currency array send an items array of length 2 and no virtualCurrencies
    /// key.
    /// </summary>
    public void RewardCollectedEvent(string rewardName, TransactionItemData[] items, VirtualCurrencyData[] virtualCurrencies, bool rewardIsDoubled = false)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        // reward
        rewardParams.Clear();
        rewardParams["rewardName"] = rewardName;//send string
        // rewardProducts
        rewardProductsParams.Clear();

        // Items

        if(items != null)
        {
            // Sized to items.Length and filled in order through itemIndex. An empty array sends a
            // zero-length items array, while a null argument leaves the items key out entirely.
            Dictionary<string, object>[] allItemsParams = new Dictionary<string, object>[items.Length];
            int itemIndex = 0;
            foreach (var item in items)
            {
                // These locals shadow the itemParams field. Each reward item gets its own wrapper
                // and record, so entries never alias one another or the transaction fields.
                var itemParams = new Dictionary<string, object>();
                // Initial capacity 3 matches the three keys added next.
                var itemData = new Dictionary<string, object>(3);
                itemData.Add("itemAmount", item.itemAmount);//send number
                itemData.Add("itemName", item.itemName);//send string
                itemData.Add("itemType", item.itemType);//send string
                itemParams.Add("item", itemData);

                allItemsParams[itemIndex] = itemParams;
                ++itemIndex;
            }
            rewardProductsParams["items"] = allItemsParams;//send object
            // Logs the array's ToString, which for an array is its type name rather than its
            // elements.
            Debug.LogWarning(items.ToString());
        }


        // Virtual Currencies
        if(virtualCurrencies != null)
        {
            // A List is used here, while items uses an array, so rewardProducts carries a list for
            // currencies and an array for items.
            List<Dictionary<string, object>> virtualCurrenciesParams = new List<Dictionary<string, object>>();
            int virtualCurrencyIndex = 0;
            foreach (var virtualCurrency in virtualCurrencies)
            {
                var virtualCurrencyParams = new Dictionary<string, object>();
                var virtualCurrencyData = new Dictionary<string, object>(3);
                virtualCurrencyData.Add("virtualCurrencyAmount", virtualCurrency.virtualCurrencyAmount);//send number
                virtualCurrencyData.Add("virtualCurrencyName", virtualCurrency.virtualCurrencyName);//send string
                virtualCurrencyData.Add("virtualCurrencyType", virtualCurrency.virtualCurrencyType);//send string
                virtualCurrencyParams.Add("virtualCurrency", virtualCurrencyData);

                virtualCurrenciesParams.Add(virtualCurrencyParams);
                ++ virtualCurrencyIndex;

            }
            // Stored only when the argument is non-null; a non-null empty array stores an empty
            // list.
            rewardProductsParams["virtualCurrencies"] = virtualCurrenciesParams;//send object
            Debug.LogWarning(virtualCurrencies.ToString());
        }

        rewardParams["rewardProducts"] = rewardProductsParams;//send object
        eventParams["reward"] = rewardParams;//send object
        // Sent as a bool, false when the caller omits rewardIsDoubled.
        eventParams["rvDoubleReward"] = rewardIsDoubled;//send boolean

        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        string debugString = "RewardCollectedEvent:";

        foreach (KeyValuePair<string, object> innerObject in eventParams)
        {
            // Each top-level pair goes on its own line. Nested values such as reward print as
            // their dictionary type name through ToString, not their contents. Every top-level
            // value must be non-null, since calling ToString on null throws before LogEvent is
            // reached.
            debugString += string.Format("\n{0} : {1}",innerObject.Key,innerObject.Value.ToString());
        }
        Debug.Log(debugString);
        analyticsService.LogEvent("rewardCollected", eventParams);
    }
    /// <summary>
    /// Sends itemActioned, recording the action name and the item's id, name and type exactly as
    /// passed in.
    /// </summary>
    public void ItemActionedEvent(string whichAction,string itemId,string itemName,string itemType)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["action"] = whichAction;//send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["itemID"] = itemId;//send string
        eventParams["itemName"] = itemName;//send string
        eventParams["itemType"] = itemType; //send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("itemActioned DDNA params : whichAction = "+whichAction+" itemId = "+itemId+" itemName = "+itemName+" itemType = "+itemType);
        analyticsService.LogEvent("itemActioned", eventParams);
    }
    /// <summary>
    /// Sends rateGameImpression with only the common fields; no rating data is attached.
    /// </summary>
    public void RateGameImpressionEvent()
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("rateGameImpression DDNA ");
        analyticsService.LogEvent("rateGameImpression", eventParams);
    }
    /// <summary>
    /// Sends rateGame with the caller's rateStatus string added to the common fields.
    /// </summary>
    public void RateGameEvent(string rateStatus)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number        
        eventParams["rateStatus"] = rateStatus; //send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("rateGame DDNA : rateStatus = "+rateStatus);
        analyticsService.LogEvent("rateGame", eventParams);
    }
    /// <summary>
    /// Sends uiInteraction for a button click. UIAction and UIType are always CLICK and BUTTON,
    /// UILocation is shopName (TTShop-Store when omitted) and UIName is itemName.
    /// </summary>
    public void UIInteractionEvent(string itemName,string shopName = "TTShop-Store")
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["UIAction"] = "CLICK";//send string
        eventParams["UILocation"] = shopName;//send string
        eventParams["UIName"] = itemName;//send string
        eventParams["UIType"] = "BUTTON";//send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        string debugString = "uiInteraction DDNA: ";

        foreach (KeyValuePair<string, object> innerObject in eventParams)
        {
            // Pairs are appended with no separator between them, so one value runs straight into
            // the next key in the log. A null top-level value, such as a null itemName under
            // UIName, throws here before LogEvent.
            debugString += innerObject.Key + ": " + innerObject.Value.ToString();
        }
        Debug.LogWarning(debugString);
        analyticsService.LogEvent("uiInteraction", eventParams);
    }
    /// <summary>
    /// Sends appsFlyerAttribution with gldVersion and a fixed set of attribution keys, each given
    /// the fixed string testValue. Unlike most events, it sends no balances, appVersion, userLevel
    /// or userScore.
    /// </summary>
    public void AppsFlyerAttributionEvent()
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["acquisitionChannel"] = "testValue";
        eventParams["afAttrAdgroupID"] = "testValue";//send string
        eventParams["afAttrAdgroupName"] = "testValue";//send string        
        eventParams["afAttrAdID"] = "testValue";//send string
        eventParams["afAttrAdsetID"] = "testValue";//send string
        eventParams["afAttrAdsetName"] = "testValue";//send string
        eventParams["afAttrAgency"] = "testValue";//send string
        eventParams["afAttrCampaign"] = "testValue";//send string        
        eventParams["afAttrCampaignID"] = "testValue";//send string
        eventParams["afAttrClickID"] = "testValue";//send string
        eventParams["afAttrClickTime"] =  "testValue";//send string
        eventParams["afAttrInstallTime"] = "testValue";//send string
        eventParams["afAttrIsFacebook"] = "testValue";//send string
        eventParams["afAttrMediaSource"] = "testValue";//send string        
        eventParams["afAttrMessage"] = "testValue";//send string
        eventParams["afAttrSiteID"] = "testValue";//send string
        eventParams["afAttrStatus"] = "testValue";//send string
        eventParams["afAttrSub1"] = "testValue";//send string
        eventParams["afAttrSub2"] = "testValue";//send string
        eventParams["afAttrSub3"] = "testValue";//send string
        eventParams["afAttrSub4"] = "testValue";//send string
        eventParams["afAttrSub5"] = "testValue";//send string

        analyticsService.LogEvent("appsFlyerAttribution", eventParams);
    }
    /// <summary>
    /// Sends skillUpgraded with the skill id and name and its level before and after, as passed in.
    /// Nothing compares the two levels. The payload is dumped through DevDebug before LogEvent.
    /// </summary>
    public void SkillUpgradedEvent(int currentSkillLevel,int newSkillLevel,string skillID,string skillName)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["currentSkillLevel"] = currentSkillLevel;//send number
        eventParams["newSkillLevel"] = newSkillLevel;//send number
        eventParams["skillID"] = skillID;//send string        
        eventParams["skillName"] = skillName;//send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        DevDebug.Log("<color=white>skillUpgraded DDNA params =========== </color>");
        foreach (KeyValuePair<string, object> data in eventParams)
        {
            DevDebug.Log(data.Key + " :: " + data.Value);
        }
        analyticsService.LogEvent("skillUpgraded", eventParams);
    }
    /// <summary>
    /// Sends tutorialStepStarted. The step name goes under tutorialStep, the same key
    /// TutorialStepCompleteEvent uses, so the two are told apart only by the event name.
    /// </summary>
    public void TutorialStepStartEvent(string startStep)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["tutorialStep"] = startStep;//send string
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("tutorialStepStarted DDNA params : startStep = "+startStep);
        analyticsService.LogEvent("tutorialStepStarted", eventParams);
    }
    /// <summary>
    /// Sends tutorialStepCompleted with the finished step under tutorialStep.
    /// </summary>
    public void TutorialStepCompleteEvent(string completeStep)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["tutorialStep"] = completeStep;//send string
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("tutorialStepCompleted DDNA params : completeStep = "+completeStep);
        analyticsService.LogEvent("tutorialStepCompleted", eventParams);
    }
    /// <summary>
    /// Sends rvWatched with the caller's location string under rvOrigin.
    /// </summary>
    public void RVWatchedEvent(string locationsWhereVideoWatched)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["rvOrigin"] = locationsWhereVideoWatched;//send string
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("rvWatched DDNA params : locationsWhereVideoWatched = "+locationsWhereVideoWatched);
        analyticsService.LogEvent("rvWatched", eventParams);
    }
    /// <summary>
    /// Sends levelUp for a finished level. It carries the coins collected and boosters used in the
    /// run, the star thresholds, the stars won in this attempt and the level's name under
    /// levelUpName. Unlike the mission events, it has no missionID, characterChosen or levelStars.
    /// </summary>
    public void LevelUpEvent(int coinsCollectedInThisRun,bool isTutorial,string nameOfLevelYouFinish,string levelObjectivePrimary,int levelObjectiveStarOne,int levelObjectiveStarTwo,int levelObjectiveStarThree,int numberStarsWonInThisAttempt)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["boostersUsed"] = Game.game.numberUsedBoosters;//send number
        eventParams["coinsCollected"] = coinsCollectedInThisRun;//send number
        eventParams["isTutorial"] = isTutorial;//send bool
        eventParams["levelObjective"] = levelObjectivePrimary;//send string
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;//send number
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;//send number
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;//send number
        eventParams["levelStarsWon"] = numberStarsWonInThisAttempt;//send number
        eventParams["levelUpName"] = nameOfLevelYouFinish;//send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        // The warning text contains the words levelObjectiveSecondary, lengthOfPlayerRun and
        // edgardCollectedInThisRun only as literal text inside the string; no such values are read
        // or sent.
        Debug.LogWarning("levelUp DDNA params :  coinsCollectedInThisRun: "+coinsCollectedInThisRun+"  levelObjectivePrimary: "+levelObjectivePrimary+
        "  levelObjectiveSecondary: levelObjectiveSecondary  levelObjectiveStarOne: "+levelObjectiveStarOne+"  levelObjectiveStarTwo: "+levelObjectiveStarTwo+"  levelObjectiveStarThree: "+levelObjectiveStarThree
        +"  numberStarsWonInThisAttempt: "+numberStarsWonInThisAttempt+"  nameOfLevelYouFinish: "+nameOfLevelYouFinish+"  lengthOfPlayerRun: lengthOfPlayerRun  edgardCollectedInThisRun: edgardCollectedInThisRun");
        analyticsService.LogEvent("levelUp", eventParams);
    }

    /// <summary>
    /// Sends the event named gateLocked, not the method's own name, with the numeric gateID added
    /// to the common fields.
    /// </summary>
    public void GateReachedButLockedEvent(int gateID)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["gateID"] = gateID;//send number
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("gateLocked DDNA params : gateID = "+gateID);
        analyticsService.LogEvent("gateLocked", eventParams);
    }

    /// <summary>
    /// Sends gateUnlocked with the same keys as gateLocked. Setting the two balances in the other
    /// order does not change which keys are sent.
    /// </summary>
    public void GateUnlocekdEvent(int gateID)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["gateID"] = gateID;//send number
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("gateUnlocked DDNA params : gateID = "+gateID);
        analyticsService.LogEvent("gateUnlocked", eventParams);
    }
    /// <summary>
    /// facebookStatus is sent as bool.ToString(), so its value is the string True or False rather
    /// than a boolean.
    /// </summary>
    public void FacebookLoginEvent(bool facebookStatusconnected)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["facebookStatus"] = facebookStatusconnected.ToString();//send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("facebook DDNA params : facebookStatusconnected = "+facebookStatusconnected);
        analyticsService.LogEvent("facebook", eventParams);
    }
    /// <summary>
    /// Sends leaderboard; leaderboardName is Friends when the caller omits it.
    /// </summary>
    public void LeaderboardEvent(string leaderboardName = "Friends")
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["leaderboardName"] = leaderboardName;//send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("leaderboard", eventParams);
    }
    /// <summary>
    /// Sends achievements with gldVersion, the balances and the user fields; appVersion is not
    /// among its keys.
    /// </summary>
    public void AchievementEvent()
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("achievements", eventParams);
    }
    /// <summary>
    /// Sends initialCharacterSelect with the chosen character under characterChosen. The mission
    /// events fill the same key from Game.game.chosenOutfit instead.
    /// </summary>
    public void InitialCharacterSelectEvent(string whichCharacter)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["characterChosen"] = whichCharacter;//send string
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("initialCharacterSelect", eventParams);
    }
    /// <summary>
    /// Sends characterSelectStart with only the common fields.
    /// </summary>
    public void CharacterGenderSelectStartEvent()
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        

        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("characterSelectStart", eventParams);
    }
    /// <summary>
    /// Sends characterSelectComplete with the chosen character under characterChosen, alongside the
    /// common fields.
    /// </summary>
    public void CharacterGenderSelectCompleteEvent(string whichCharacter)
    {
        eventParams.Clear(); 
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["characterChosen"] = whichCharacter;//send string

        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("characterSelectComplete", eventParams);
    }
    /// <summary>
    /// Sends introStart with only the common fields.
    /// </summary>
    public void IntroVideoStartEvent()
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("introStart", eventParams);
    }
    /// <summary>
    /// Sends introComplete with skipIntro as a bool, false when the argument is omitted.
    /// </summary>
    public void IntroVideoCompleteEvent(bool skip = false)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["skipIntro"] = skip;//send boolean

        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("introComplete", eventParams);
    }
    /// <summary>
    /// Sends tapToPlayStarted with only the common fields.
    /// </summary>
    public void TapToPlayStartEvent()
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("tapToPlayStarted", eventParams);
    }
    /// <summary>
    /// Sends tapToPlayCompleted with only the common fields.
    /// </summary>
    public void TapToPlayCompleteEvent()
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("tapToPlayCompleted", eventParams);
    }
    /// <summary>
    /// Sends classEntered; the className argument is sent under the key classID.
    /// </summary>
    public void ClassEnteredEvent(string className)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["classID"] = className;//send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("classEntered", eventParams);
    }
    /// <summary>
    /// Sends classUnlocked with className under classID. It has the same shape as classEntered and
    /// classLocked and differs only in the event name.
    /// </summary>
    public void ClassUnlockedEvent( string className)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number        
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["classID"] = className;//send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("classUnlocked", eventParams);
    }
    /// <summary>
    /// Sends classLocked with className under classID.
    /// </summary>
    public void ClassLockedEvent( string className)
    {
        eventParams.Clear(); 
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;         
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["classID"] = className;//send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("classLocked", eventParams);
    }
    /// <summary>
    /// Sends yearbook with tabName under yearbookName.
    /// </summary>
    public void YearbookEnteredEvent( string tabName)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["yearbookName"] = tabName;//send string
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("yearbook", eventParams);
    }
    /// <summary>
    /// Sends boosterScreen with the boosters received in total and split by coins and by RV, as
    /// passed in. Nothing checks that the parts add up to sumOfAcquiredBoosters. Mission id, name,
    /// objective thresholds and starting stars follow the mission events. The payload is dumped
    /// through DevDebug before LogEvent.
    /// </summary>
    public void BoosterScreenEvent(int sumOfAcquiredBoosters,int numberOfBoostersForCoins,int numberOfBoostersForRV,string missionID,string missionName ,string levelObjectivePrimary ,int levelObjectiveStarOne,
    int levelObjectiveStarTwo ,int levelObjectiveStarThree ,int initialLevelNumberOfStars)
    {    
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0 ;//send number        
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value ;//send number
        eventParams["boosterReceived"] = sumOfAcquiredBoosters;//send number
        eventParams["boosterReceivedCoin"] = numberOfBoostersForCoins;//send number
        eventParams["boosterReceivedRV"] = numberOfBoostersForRV; //send number
        eventParams["missionID"] = missionID;//send string
        eventParams["missionName"] = missionName;//send string
        eventParams["levelStars"] = initialLevelNumberOfStars;//send number
        eventParams["levelObjective"] = levelObjectivePrimary;//send string
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;//send number
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;//send number
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;//send number
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number         
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        
        DevDebug.Log("<color=white> missionStarted DDNA params =========== </color>");
        foreach (KeyValuePair<string, object> data in eventParams)
        {
            DevDebug.Log(data.Key + " :: " + data.Value);
        }
        analyticsService.LogEvent("boosterScreen", eventParams);
    }
    /// <summary>
    /// Sends options with the action and option strings as passed in.
    /// </summary>
    public void OptionsEnteredEvent(string action,string option)
    {
        eventParams.Clear();
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number        
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["action"] = action;//send string
        eventParams["option"] = option;//send string        

        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("options", eventParams);
    }
    /// <summary>
    /// Sends parentalGateStart with only the common fields.
    /// </summary>
    public void ParentalGateStartEvent()
    {
        eventParams.Clear(); 
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;        
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
       
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("parentalGateStart", eventParams);
    }
    /// <summary>
    /// Sends parentalGateComplete with age as a number; no range is checked.
    /// </summary>
    public void ParentalGateCompleteEvent(int age)
    {
        eventParams.Clear(); 
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;        
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["age"] = age; //send number

        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number

        analyticsService.LogEvent("parentalGateComplete", eventParams);
    }
   /// <summary>
   /// Sends under the event name event, with only gldVersion, the balances and the user fields, and
   /// no appVersion.
   /// </summary>
   public void TimedGameEvent(){
        eventParams.Clear(); 
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        Debug.LogWarning("Timed Game Event ");
        analyticsService.LogEvent("event", eventParams);
    }
    /// <summary>
    /// Sends powerup with the mission fields, levelStatus and three numbers for each of
    /// invisibility, timefreeze, lasagna, pookie and odie. The numbers are sent as fifteen keys,
    /// the power-up name plus Level, Spawn or Used. Example: timefreezeSpawn 4 and timefreezeUsed 1
    /// go out under those exact key names. The payload is dumped through DevDebug before LogEvent.
    /// </summary>
    public void PowerupEvent(string levelObjectivePrimary,int levelObjectiveStarOne,int levelObjectiveStarTwo,int levelObjectiveStarThree,string missionID,string missionName,int initialLevelNumberOfStars 
    ,string levelStatus, int invisibilityLevel, int invisibilitySpawn, int invisibilityUsed, int timefreezeLevel, int timefreezeSpawn, int timefreezeUsed, int lasagnaLevel, int lasagnaSpawn, int lasagnaUsed ,
    int pookieLevel, int pookieSpawn, int pookieUsed ,int odieLevel, int odieSpawn, int odieUsed   )
    {
        eventParams.Clear();         
        eventParams["appVersion"] = Application.version;        
        eventParams["boosterBalance"] = inventoryStateModel.HasItem("SummonTom") ? inventoryStateModel.GetItem("SummonTom").quantity : 0; //send number
        eventParams["coinBalance"] = currencystate.GetCurrency(Currency.SOFT).value; //send number
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["missionID"] = missionID;//send string
        eventParams["missionName"] = missionName;//send string 
        eventParams["levelObjective"] = levelObjectivePrimary; //send string
        eventParams["levelObjectiveStarOne"] = levelObjectiveStarOne;//send number
        eventParams["levelObjectiveStarThree"] = levelObjectiveStarThree;//send number
        eventParams["levelObjectiveStarTwo"] = levelObjectiveStarTwo;//send number
        eventParams["levelStars"] = initialLevelNumberOfStars; //send number
        eventParams["levelStatus"] = levelStatus; //send string
        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        eventParams["invisibilityLevel"] = invisibilityLevel; //send number
        eventParams["invisibilitySpawn"] = invisibilitySpawn; //send number
        eventParams["invisibilityUsed"] = invisibilityUsed; //send number
        eventParams["timefreezeLevel"] = timefreezeLevel; //send number
        eventParams["timefreezeSpawn"] = timefreezeSpawn; //send number
        eventParams["timefreezeUsed"] = timefreezeUsed; //send number
        eventParams["lasagnaLevel"] = lasagnaLevel; //send number
        eventParams["lasagnaSpawn"] = lasagnaSpawn; //send number
        eventParams["lasagnaUsed"] = lasagnaUsed; //send number
        eventParams["pookieLevel"] = pookieLevel; //send number
        eventParams["pookieSpawn"] = pookieSpawn; //send number
        eventParams["pookieUsed"] = pookieUsed; //send number
        eventParams["odieLevel"] = odieLevel; //send number
        eventParams["odieSpawn"] = odieSpawn; //send number
        eventParams["odieUsed"] = odieUsed; //send number
        DevDebug.Log("<color=white> PowerupEvent DDNA params =========== </color>");
        foreach (KeyValuePair<string, object> data in eventParams)
        {
            DevDebug.Log(data.Key + " :: " + data.Value);
        }
        analyticsService.LogEvent("powerup", eventParams);


    }

    /// <summary>
    /// Sends levelLoaded with the loaded element under partLoaded. Unlike most events, it omits
    /// coinBalance and boosterBalance, so it reads neither the currency nor the inventory model.
    /// </summary>
    public void LevelLoadedEvent(string loadedElement)
    {
         eventParams.Clear();         
        eventParams["gldVersion"] = generalParametersConfigModel.GetString("GLD_Version", "0.0.1"); //send string
        eventParams["appVersion"] = Application.version;
        eventParams["partLoaded"] = loadedElement; //send string

        eventParams["userLevel"] = mapStateModel.IndexOfLastLevelFinish();//send number
        eventParams["userScore"] = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;//send number
        eventParams["userXP"] = 0; //send number
        analyticsService.LogEvent("levelLoaded", eventParams);
    }
}
