using TabTale;

/// <summary>
/// Asking friends for lives: it closes on its close button or the back key.
/// </summary>
public class ModalPopupAskForLives : BaseModalView, IBackButtonListener
{
    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
        OnClickHandlerClose();
        return true;
    }

    public void OnClickHandlerClose()
    {
        GetComponent<AppModalView>().Close();
    }
}
