using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Tells whether the player has met an item's restrictions: each one's progress reached.
    /// </summary>
    public class RestrictionVerifier
    {
        [Inject]
        public ProgressStateModel progressStateModel { get; set; }

        public bool VerifyRestrictions(List<GameElementData> restrictions)
        {
            return restrictions.TrueForAll(r =>
            {
                GameElementData progress = progressStateModel.GetProgress(r.key);
                return progress != null && progress.value >= r.value;
            });
        }
    }
}
