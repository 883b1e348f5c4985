namespace TabTale
{
    /// <summary>
    /// The rate-us state: the levels where the popup was shown are kept in MapStateData and the
    /// "never show" choice in PlayerPrefs, so nothing reads this model.
    /// </summary>
    public class RateUsStateModel
    {
    }
}
