// Plain stand-in for the social network's sign-in: not logged in.
namespace TabTale
{
    public class SocialNetworkService : ISocialNetworkService
    {
        public bool IsLoggedIn { get; private set; }
        public string UserId { get; private set; }
    }
}
