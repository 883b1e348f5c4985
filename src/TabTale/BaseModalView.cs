namespace TabTale
{
    /// <summary>
    /// Base of the popups' views: a popup that takes the back key is its listener while it is
    /// shown.
    /// </summary>
    public class BaseModalView : GameView
    {
        [Inject]
        public IBackButtonService backButtonService { get; set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            IBackButtonListener listener = this as IBackButtonListener;
            if (listener != null && backButtonService != null)
            {
                backButtonService.AddListener(listener);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            IBackButtonListener listener = this as IBackButtonListener;
            if (listener != null && backButtonService != null)
            {
                backButtonService.RemoveListener(listener);
            }
        }
    }
}
