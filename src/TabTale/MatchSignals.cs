/*
 * StrangeIoC signals that MatchStateModel dispatches with a clone of the match state.
 */
using strange.extensions.signal.impl;

namespace TabTale
{
    public class MatchStartedSignal : Signal<MatchStateData> { }

    public class MatchEndedSignal : Signal<MatchStateData> { }
}
