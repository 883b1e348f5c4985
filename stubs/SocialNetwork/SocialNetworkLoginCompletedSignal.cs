// Stand-in for the social network's sign-in result: whether it succeeded, and its message.
using strange.extensions.signal.impl;

namespace TabTale
{
    public class SocialNetworkLoginCompletedSignal : Signal<bool, string> { }
}
