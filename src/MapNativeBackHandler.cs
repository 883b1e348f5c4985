/*
 * Handles the device back button outside levels, registered with the back button service from
 * Start until the object is destroyed.
 */
using UnityEngine.SceneManagement;
using TabTale;

public class MapNativeBackHandler : GameView, IBackButtonListener
    {
        [Inject]
        public IBackButtonService backButtonService { get; set; }

        [Inject]
        public QuitAppModalOpen quitAppModalOpen { get; set; }

        [Inject]
        public QuitAppModalStarted quitAppModalStarted { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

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

        /// <summary>
        /// With no modal open, back on the "Map" scene goes to the corridor and anywhere else opens
        /// the quit modal, both counted as handled. With a modal open it returns false and leaves
        /// the press unhandled here.
        /// </summary>
        public bool HandleBackButtonPress()
        {
            if (!modalityManager.IsModalPresent)
            {
                if(SceneManager.GetActiveScene().name == "Map")
                  LevelLoader.LoadCorridor();
            
                else
                quitAppModalOpen.Dispatch();
                return true;

            }
           
                return false;
            
        }

        

    }
