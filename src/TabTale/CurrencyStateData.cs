/*
 * State record saved under the name currencyState, holding one GameElementData entry per currency.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Saved balances of the player.
    /// </summary>
    public class CurrencyStateData : IStateData
    {
        public List<GameElementData> currencies = new List<GameElementData>();

        public string GetStateName()
        {
            return "currencyState";
        }

        public IStateData Clone()
        {
            // The clone has its own list but shares the GameElementData objects, so a balance
            // changed through one shows in the other.
            return new CurrencyStateData() { currencies = new List<GameElementData>(currencies) };
        }

        public string ToLogString()
        {
            return "CurrencyStateData";
        }
    }
}
