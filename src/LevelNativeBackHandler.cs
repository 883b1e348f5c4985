/*
 * Handles the device back button during a level, registered with the back button service from
 * Start until the object is destroyed.
 */
using TabTale;

public class LevelNativeBackHandler : GameView, IBackButtonListener
    {

        [Inject]
        public IBackButtonService backButtonService { get; set; }

        [Inject]
        public PausePanelModalOpen pausePanelModalOpen { get; set; }

        [Inject]
        public QuitAppModalOpen quitAppModalOpen { get; set; }

        [Inject]
        public MapStateModel mapStateModel { get; set; }

        void Start()
        {
            base.Start();
            backButtonService.AddListener(this);

        }

        void OnDestroy()
        {
            base.OnDestroy();
            backButtonService.RemoveListener(this);

        }

        public void SubscribeToBackButtonEvent()
        {

        }

        public void UnSubscribeFromBackButtonEvent()
        {

        }

        public bool HandleBackButtonPress()
        {
            // On level "1" before any level is finished, back offers to quit; everywhere else it
            // pauses. Returning true marks the press as handled in both cases.
            if(Game.game.level.id == "1" && mapStateModel.IndexOfLastLevelFinish() < 1)
            {
                quitAppModalOpen.Dispatch();
            }
            else
            {
                pausePanelModalOpen.Dispatch();
            }

            return true;
        }
    }
