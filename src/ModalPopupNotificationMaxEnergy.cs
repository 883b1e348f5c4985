using TabTale;

/// <summary>
/// The notice that the lives refilled while the game was away: it closes on its close button or
/// the back key.
/// </summary>
public class ModalPopupNotificationMaxEnergy : BaseModalView, IBackButtonListener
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
