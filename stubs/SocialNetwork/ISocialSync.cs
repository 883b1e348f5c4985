// Stand-in for the social network's sync of friends' scores.
namespace TabTale
{
    public interface ISocialSync
    {
        void RefreshRelationsScores(string level);
    }
}
