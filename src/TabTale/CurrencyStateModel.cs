/*
 * Balances live in the saved currency list, keyed by the Currency enum's name. GetCurrency is the
 * single lookup: a currency not seen before gets a zero entry added to the list, so even a read
 * can grow the data without saving it. Increases and successful decreases change that entry in
 * place and return Save's result.
 */
using System;

namespace TabTale
{
    /// <summary>
    /// The player's balances, saved.
    /// </summary>
    public class CurrencyStateModel : StateModel<CurrencyStateData>
    {
        public GameElementData GetCurrency(Currency currency)
        {
            string key = currency.ToString();
            GameElementData balance = _data.currencies.Find(c => c.key == key);
            if (balance == null)
            {
                balance = new GameElementData(GameElementType.Currency, key, 0);
                _data.currencies.Add(balance);
            }
            return balance;
        }

        public int GetCurrencyAmount(Currency currency)
        {
            return GetCurrency(currency).value;
        }

        public bool SufficientCurrency(Currency currency, int amount)
        {
            return GetCurrency(currency).value >= amount;
        }

        public bool IncreaseCurrency(Currency currency, int amount)
        {
            // The amount is added without any bound check, so a negative amount lowers the
            // balance.
            GetCurrency(currency).value += amount;
            return Save();
        }

        public bool IncreaseCurrency(GameElementData amount)
        {
            // Enum.Parse throws when the key is not a Currency name, before any balance changes.
            return IncreaseCurrency((Currency)Enum.Parse(typeof(Currency), amount.key), amount.value);
        }

        public bool DecreaseCurrency(Currency currency, int amount)
        {
            return DecreaseCurrency(new GameElementData(GameElementType.Currency, currency.ToString(), amount));
        }

        public bool DecreaseCurrency(GameElementData cost)
        {
            GameElementData balance = GetCurrency((Currency)Enum.Parse(typeof(Currency), cost.key));
            // A cost above the balance returns false without saving: a balance of 50 with a cost
            // of 80 stays 50, while an equal cost brings it to 0.
            if (balance.value < cost.value)
            {
                return false;
            }
            balance.value -= cost.value;
            return Save();
        }
    }
}
