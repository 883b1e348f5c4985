using TabTale;

/// <summary>
/// The map's settings: it closes on its close button or the back key, and tells the HUD that it
/// has gone; its restore button asks for the purchases to be restored.
/// </summary>
public class ModalPopupSettings : BaseModalView, IBackButtonListener
{
    [Inject]
    public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished { get; set; }
    [Inject]
    public RestorePurchaseClicked restorePurchaseClicked { get; set; }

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
        settingsPopupAnimationOutFinished.Dispatch();
    }

    public void OnClickHandlerRestore()
    {
        restorePurchaseClicked.Dispatch();
    }
}
