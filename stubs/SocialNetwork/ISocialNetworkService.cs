// Stand-in for the social network's sign-in: whether the player is logged in, and as whom.
namespace TabTale
{
    public interface ISocialNetworkService
    {
        bool IsLoggedIn { get; }
        string UserId { get; }

        void Login();
    }
}
