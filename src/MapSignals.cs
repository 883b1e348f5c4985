using strange.extensions.signal.impl;
using TabTale;

// Out of lives: the popup's out clip ends; asking friends for lives opens its popup
public class OutOfLivesPopupAnimationOutFinished : Signal { }
public class AskForLivesPopupModalStarted : Signal { }
