/*
 * A match view whose Win and Lose end the match through the match state model, and which unloads
 * unused assets when destroyed.
 */
namespace TabTale
{
    public class GameController : GameView
    {
        [Inject]
        public CurrencyStateModel currencyStateModel { get; set; }

        [Inject]
        public MatchStateModel matchStateModel {get;set;}

        [UnityEngine.HideInInspector]
        public UnityEngine.SpriteRenderer Background;

        protected override void Awake ()
        {
            base.Awake ();
        }

        protected override void Start ()
        {
            base.Start ();
        }

        void Update ()
        {

        }

        #region Game Controller Functions

        public void Play ()
        {

        }

        public void Win ()
        {
            // A win credits one Tests currency to the match before the match ends as won; a loss
            // credits nothing.
            matchStateModel.IncreaseCurrencyEarned(Currency.Tests, 1);
            matchStateModel.EndMatch(MatchStatus.Won);
        }

        public void Lose ()
        {
            matchStateModel.EndMatch(MatchStatus.Lost);
        }

        #endregion

        void OnDestroy ()
        {
            // This frees assets that nothing references anymore, once the view is gone; Unity runs
            // the unload asynchronously.
            UnityEngine.Resources.UnloadUnusedAssets ();
        }
    }
}
