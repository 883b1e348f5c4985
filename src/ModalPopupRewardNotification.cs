using TabTale;

/// <summary>
/// The notice of a reward just granted: it closes on its close button or the back key.
/// </summary>
public class ModalPopupRewardNotification : BaseModalView, IBackButtonListener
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
