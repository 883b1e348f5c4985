namespace TabTale
{
    /// <summary>
    /// The popup's own handle, by which it closes.
    /// </summary>
    public class AppModalView : GameView
    {
    }
}
