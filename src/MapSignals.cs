using strange.extensions.signal.impl;
using TabTale;

// Out of lives: the popup's out clip ends; asking friends for lives opens its popup
public class OutOfLivesPopupAnimationOutFinished : Signal { }
public class AskForLivesPopupModalStarted : Signal { }

// The map's prompts: the map reports the level it shows
public class ShowPromptPanel : Signal<int> { }

// Popups the map and its HUD open
public class SettingsPopupModalStarted : Signal { }
public class SettingsPopupAnimationOutFinished : Signal { }
public class RewardNotificationPopupModalStarted : Signal { }
public class GetMoreLivesPopupModalStarted : Signal { }
public class EnergyRestoredPopupModalStarted : Signal { }
public class DailyRewardAnimationOutFinished : Signal { }
public class EventModalRequested : Signal { }
public class RestorePurchaseClicked : Signal { }

// Gates: the gate's station, the first level with no stars, the gate's level
public class GatePanelModalStarted : Signal<LevelStation, int, int> { }
public class GateUnlockWithCurrencySignal : Signal<LevelStation> { }
public class GatePanelAnimationOutFinished : Signal { }

// The map's tutorial balloon
public class TutorialMapAnimInFinised : Signal { }
public class TutorialMapAnimOutFinised : Signal { }
public class FinishTutorialMapStep : Signal { }
