/*
 * Declares the signals a level uses, grouped by the level's course, scoring, end, students,
 * watcher, power-ups, tutorial and popups, with each type argument being a value carried with the
 * dispatch. As BaseSignal subclasses, they are bound by GameContext's assembly scan as shared
 * instances, so dispatchers and listeners reach one object by injecting the type. Among them, only
 * OpenMysteryBoxSignal is mapped to a command, ShowMysteryBoxModalCommand.
 */
using strange.extensions.signal.impl;
using TabTale;

// The level's course
public class LevelInitialized : Signal<LevelData> { }
public class GameObjectReferencesValid : Signal { }
public class BriefingStarted : Signal { }
public class BriefingFinished : Signal { }
public class GameplayStarted : Signal { }
/// <summary>
/// The timer is reported in whole numbers, while hunger changes carry a float.
/// </summary>
public class LevelTimerUpdated : Signal<int> { }
public class HungerChanged : Signal<float> { }
public class LevelTogglePause : Signal<bool> { }
public class SetupTutorialInLevel : Signal<LevelConfigData> { }

// Score
public class IncreaseScore : Signal<int> { }
public class IncreaseBonusScore : Signal<int> { }
/// <summary>
/// Each score change carries two ints, so listeners get both values in one dispatch.
/// </summary>
public class ScoreChanged : Signal<int, int> { }
public class StarEarned : Signal { }
/// <summary>
/// A soft-currency drop names the patron it comes from and an amount.
/// </summary>
public class LevelDropSoftCurrency : Signal<Patron, int> { }

// The level's end
public class Caught : Signal { }
public class HeroSavedFromBeam : Signal { }
/// <summary>
/// A win carries a bool, while a failure carries the Game.LevelEndCause, which ShowEndScreen and
/// EndScreenModalStarted carry as well.
/// </summary>
public class LevelWon : Signal<bool> { }
public class LevelFailed : Signal<Game.LevelEndCause> { }
public class LevelEndAnimationsStarted : Signal { }
public class LevelEndAnimationsEnded : Signal { }
public class FirstWinInLevelSignal : Signal<int> { }
public class LevelRestart : Signal { }
public class LevelRetry : Signal { }
public class OutroIn : Signal { }

/// <summary>
/// The reason enum is nested in the signal itself, so dispatchers pass values such as
/// GoToMap.ReasonForLeavingLevel.WON.
/// </summary>
public class GoToMap : Signal<GoToMap.ReasonForLeavingLevel>
{
    /// <summary>
    /// Values follow declaration order from zero, with WON at 0 and EXIT_FROM_FAIL at 3.
    /// </summary>
    public enum ReasonForLeavingLevel
    {
        WON,
        QUIT,
        NEXT_LEVEL,
        EXIT_FROM_FAIL
    }
}

// Students
public class FeedingStarted : Signal<Patron> { }
public class FeedingEnded : Signal<Patron, bool> { }
/// <summary>
/// A mood switch carries the new mood first and then the patron.
/// </summary>
public class PatronSwitchMood : Signal<PatronConfigData.Mood, Patron> { }
public class PatronAngered : Signal<Patron> { }
public class PatronVisuallyAngeredAtTheBeginningLevel : Signal<Patron> { }
public class PatronStartedBlinking : Signal<Patron> { }
public class PatronBlockingStarted : Signal<Patron> { }
public class PatronLeft : Signal<Patron> { }
public class AngryPatronsNewCount : Signal<int> { }
public class AlertWatcher : Signal<Patron> { }

// The watcher
public class WatcherWarningShown : Signal { }
public class WatcherSpreadingNormalBeam : Signal { }
public class WatcherSpreadingAlertBeam : Signal { }
public class SuppressedWatcherAlert : Signal { }

// Power-ups
public class PowerUpStarted : Signal<Powerup> { }
public class PowerUpFinished : Signal<Powerup> { }
/// <summary>
/// A power-up's timer update carries the power-up and a float.
/// </summary>
public class PowerUpTimerUpdated : Signal<Powerup, float> { }
public class PowerUpBlink : Signal<Powerup> { }
public class OdieArrived : Signal { }
public class TomRunStarted : Signal { }
public class TomDanceStarted : Signal { }
public class TomDanceEnded : Signal { }
/// <summary>
/// Two strings are carried with each quantity change.
/// </summary>
public class SingleUseItemQuantuityChanged : Signal<string, string> { }

// Tutorial
public class TutorialStepStarted : Signal<TutorialLevel.TutorialStep> { }
public class TutorialStepFinished : Signal<TutorialLevel.TutorialStep> { }
public class TutorialLevelAnimInFinised : Signal { }
public class TutorialLevelAnimOutFinised : Signal { }
public class TutorialOdiePowerupSpawned : Signal<Powerup> { }
public class TutorialInvisibilityPowerupSpawned : Signal<Powerup> { }
public class LevelTimeDroppedBelowTutorialLimit : Signal { }

// The level's popups
public class ReviveStart : Signal<ModalPopupRevive.ReasonForRevive, float, bool> { }
public class ReviveSuccess : Signal<int> { }
public class ReviveFailed : Signal<ModalPopupRevive.ReasonForRevive> { }
public class ShowEndScreen : Signal<Game.LevelEndCause> { }
public class PausePanelModalOpen : Signal { }
public class QuitAppModalOpen : Signal { }
public class ObjectiveSlideInFinished : Signal { }
public class ModalPrelevelBoosterStarted : Signal { }
public class BoosterNotificationAnimOutFinished : Signal { }
/// <summary>
/// GameContext maps this signal to ShowMysteryBoxModalCommand, so each dispatch with a box's
/// ItemConfigData runs that command.
/// </summary>
public class OpenMysteryBoxSignal : Signal<ItemConfigData> { }
public class MysteryBoxOpenedSignal : Signal { }
public class ModalMysteryBoxRewardOutFinished : Signal { }
public class PreLevelPopupModalStarted : Signal<int> { }
public class PreLevelPopupAnimationInFinished : Signal { }
public class PreLevelPopupAnimationOutFinished : Signal { }
public class PrelevelBoosterAnimationInFinished : Signal { }
public class PrelevelBoosterAnimationOutFinished : Signal { }
public class BoosterNotificationAnimStarted : Signal<bool> { }
public class PausePanelModalStarted : Signal { }
public class PausePanelAnimationInFinished : Signal { }
public class PausePanelAnimationOutFinished : Signal { }
/// <summary>
/// The countdown starts with an int value.
/// </summary>
public class BigCountdownModalStarted : Signal<int> { }
public class QuitAppModalStarted : Signal { }
public class QuitPanelAnimationInFinished : Signal { }
public class QuitPanelAnimationOutFinished : Signal { }
public class EndScreenModalStarted : Signal<Game.LevelEndCause> { }
public class EndScreenAnimationInFinished : Signal { }
public class EndScreenAnimationOutFinished : Signal { }
public class OutOfLivesPopupModalStarted : Signal { }
