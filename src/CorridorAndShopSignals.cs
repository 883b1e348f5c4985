/*
 * Declares the signal types for the corridor, the shop, the social prompt and restoring purchases.
 * Each is an empty subclass of Signal, and its type arguments are the values a dispatch carries.
 * GameContext binds each as one shared instance, so a dispatcher and its listeners reach the same
 * object by injecting the type.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;
using TabTale;

// The corridor: its HUD's arrows, the door-unlock popup, the tutorials
public class LeftCorridorArrowButtonClick : Signal { }
public class RightCorridorArrowButtonClick : Signal { }
/// <summary>
/// Each arrow change carries two bools, and the arrows' click and change signals are separate types
/// for left and right.
/// </summary>
public class LeftCorridorArrowButtonChanged : Signal<bool, bool> { }
public class RightCorridorArrowButtonChanged : Signal<bool, bool> { }
public class UnlockDoorModalPopupStarted : Signal<ItemConfigData, ItemConfigData> { }
public class UnlockDoorModalPopupAnimOutFinished : Signal { }
public class CorridorDoorUnlocked : Signal<ItemConfigData, DoorsController.UnlockingType> { }
public class CheckNextDoorTutorialInCorridorStart : Signal { }
public class CheckNextDoorTutorialInCorridorFinished : Signal { }
public class TutorialClickOnFirstDoorInCorridorStart : Signal { }

// Overlays that hide the corridor
public class ShopOpenedSignal : Signal { }
public class ShopClosedSignal : Signal { }
public class CharacterSelectionOpenedSignal : Signal { }
public class CharacterSelectionClosedSignal : Signal { }

// The shop and its notice after a purchase
public class ShopModalStarted : Signal<ModalPopupShop.ShopTabs, string> { }
public class ShopPopupAnimationInFinished : Signal { }
public class ShopPopupAnimationOutFinished : Signal { }
public class NewStuffUnlocked : Signal<string> { }
/// <summary>
/// The notice starts with a result code and two strings; the finished signal passes on the code and
/// one string.
/// </summary>
public class BuyNotificationPopupStarted : Signal<BuyItemResultCode, string, string> { }
public class BuyNotificationPopupAnimationOutFinished : Signal<BuyItemResultCode, string> { }
/// <summary>
/// GameContext maps this signal to CollectGameElementsCommand, so each dispatch grants the listed
/// elements.
/// </summary>
public class CollectGameElementsSignal : Signal<List<GameElementData>> { }
public class ModalMysteryBoxRewardStarted : Signal { }
public class ModalMysteryBoxPrizeListStarted : Signal<string> { }
public class MysteryBoxTutorialBought : Signal { }
public class PowerupUpgradedFirstTimeInShop : Signal { }

// The social prompt
public class PromptModalStarted : Signal<bool, bool> { }
public class PromptAnimationOutFinished : Signal { }

// Restoring purchases
public class RestoringPurchasesPopupModalStarted : Signal { }
public class RestoringPurchasesCloseModal : Signal { }
