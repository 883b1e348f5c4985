// Plain stand-in for the social network's sign-in: not logged in until Login, which signs in a local user and reports success, unless a test makes it fail.
namespace TabTale
{
    public class SocialNetworkService : ISocialNetworkService
    {
        public bool loginFails;

        [Inject]
        public SocialNetworkLoginCompletedSignal loginCompletedSignal { get; set; }

        public bool IsLoggedIn { get; private set; }
        public string UserId { get; private set; }

        public void Login()
        {
            if (loginFails)
            {
                loginCompletedSignal.Dispatch(false, "Login failed");
                return;
            }
            IsLoggedIn = true;
            UserId = "local";
            loginCompletedSignal.Dispatch(true, string.Empty);
        }
    }
}
