namespace TabTale
{
    /// <summary>
    /// Hands the back key to the listener added last.
    /// </summary>
    public interface IBackButtonService
    {
        void AddListener(IBackButtonListener listener);
        void RemoveListener(IBackButtonListener listener);
    }
}
