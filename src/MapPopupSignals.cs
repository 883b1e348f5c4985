using strange.extensions.signal.impl;

// Rate us: the map reports the level it shows; the popup's clips end
public class ShowRateUsPanel : Signal<int> { }
public class RateUsModalStarted : Signal { }
public class RateUsAnimationOutFinished : Signal { }

// Messages and reading one
public class MessagesPopupModalStarted : Signal { }
public class MessagesPopupAnimationInFinished : Signal { }
public class MessagesPopupAnimationOutFinished : Signal { }
public class ReadMessagePopupModalStarted : Signal { }
public class ReadMessagePopupAnimationOutFinished : Signal { }

// The story intro
public class StoryIntroModalStarted : Signal { }
public class StoryIntroAnimationInFinished : Signal { }
public class StoryIntroAnimationOutFinished : Signal { }
