using strange.extensions.signal.impl;

public class FeedingEnded : Signal<Patron, bool> { }

public class FirstWinInLevelSignal : Signal<int> { }
