/*
 * Declares a StrangeIoC signal with no payload.
 */
using strange.extensions.signal.impl;

namespace TabTale
{
    public class ModelSyncStartSignal : Signal { }
}
