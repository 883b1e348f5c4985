namespace TabTale
{
    /// <summary>
    /// The game's currencies: coins (SOFT) and graduation caps (HARD); Tests counts a match's tests.
    /// </summary>
    public enum Currency
    {
        SOFT,
        HARD,
        Tests
    }
}
