/*
 * Parameterless signal announcing that an energy charge has completed.
 */
using strange.extensions.signal.impl;

namespace TabTale
{
    public class EnergyChargeCompleteSignal : Signal { }
}
