using strange.extensions.signal.impl;
using TabTale;

// Out of lives: the popup's out clip ends; asking friends for lives opens its popup
public class OutOfLivesPopupAnimationOutFinished : Signal { }
public class AskForLivesPopupModalStarted : Signal { }

// The notice after a purchase: it shows the store's answer for an item paid in a currency, and
// its out clip ends
public class BuyNotificationPopupStarted : Signal<BuyItemResultCode, string, string> { }
public class BuyNotificationPopupAnimationOutFinished : Signal<BuyItemResultCode, string> { }
