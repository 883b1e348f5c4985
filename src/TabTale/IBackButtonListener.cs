namespace TabTale
{
    /// <summary>
    /// Something that takes the back key; it answers whether it handled it.
    /// </summary>
    public interface IBackButtonListener
    {
        void SubscribeToBackButtonEvent();
        void UnSubscribeFromBackButtonEvent();
        bool HandleBackButtonPress();
    }
}
