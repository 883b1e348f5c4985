using strange.extensions.signal.impl;
using TabTale;

// The yearbook: its opening, and its out clip's end
public class ModalYearBookStarted : Signal { }
public class ModalYearBookOutFinished : Signal { }

// Select hero: its opening, and its out clip's end
public class ModalSelectHeroPopupStarted : Signal { }
public class ModalSelectHeroPopupAnimationOutFinished : Signal { }

// The unlock popup: opened with (open the pre-level after, the gift's group, the level, the door's
// item for a graduation-cap reward); its clips' ends and the gift box's open clip's end
public class UnlockPopupModalStarted : Signal<bool, string, LevelStation, string> { }
public class UnlockPopupAnimationOutFinished : Signal { }
public class UnlocGiftBoxAnimOpenFinished : Signal { }
public class PlaySoundInAnimation : Signal { }
public class OpenPreLevelPopup : Signal<LevelStation> { }
public class TutorialPowerupActivated : Signal<bool> { }

// Character selection: its opening, its clips' ends, the costume shown big (with its group) and
// the costume brought to the centre of the list (its group)
public class CharacterSelectionModalStarted : Signal { }
public class CharacterSelectionPopupAnimationInFinished : Signal { }
public class CharacterSelectionPopupAnimationOutFinished : Signal { }
public class CharacterSelectionShowBig : Signal<ItemConfigData, string> { }
public class CharacterSelectionNewElementInCenter : Signal<string> { }
