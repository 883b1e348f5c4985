// Plain stand-in for the store's rate-us dialog: each result is recorded with the player's "never show" choice.
using System.Collections.Generic;

namespace TabTale
{
    public class RateUsService : IRateUsService
    {
        public List<KeyValuePair<RateUsDialogResult, bool>> results = new List<KeyValuePair<RateUsDialogResult, bool>>();

        public void DialogResultEvent(RateUsDialogResult result, bool neverShow)
        {
            results.Add(new KeyValuePair<RateUsDialogResult, bool>(result, neverShow));
        }
    }
}
