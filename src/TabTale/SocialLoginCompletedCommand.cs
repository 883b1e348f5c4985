namespace TabTale
{
    /// <summary>
    /// Records, after a successful social login, the signed-in user's id in the saved social state,
    /// so that the player counts as logged in and verified.
    /// </summary>
    public class SocialLoginCompletedCommand : GameCommand
    {
        [Inject]
        public bool success { get; set; }

        [Inject]
        public ISocialNetworkService socialNetworkService { get; set; }

        [Inject]
        public SocialStateModel socialStateModel { get; set; }

        public override void Execute()
        {
            if (success)
            {
                socialStateModel.SetFacebookId(socialNetworkService.UserId);
            }
        }
    }
}
